namespace BottomScanCalibrator
{
    /// <summary>
    /// Reader type names, as the readers report them in their system info.
    /// </summary>
    public static class BSCommon
    {
        public const string DM475_DEVICE_TYPE = "DM475";
        public const string DM474_DEVICE_TYPE = "DM474";
        public const string DM472_DEVICE_TYPE = "DM472";
    }

    public static class BSStaticConstants
    {
        /// <summary>
        /// Reader type assumed before a reader is known.
        /// </summary>
        public const string DefaultDevice = BSCommon.DM475_DEVICE_TYPE;
    }
}
