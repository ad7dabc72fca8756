/*
 * Holds fixed arrays of reader setting names, one array per group of settings, which the caller
 * reads by position rather than by name, so each index is part of the contract.
 */
namespace BottomScanCalibrator
{
    /// <summary>
    /// DMCC setting names, grouped as BSDmccManager indexes them. GET entries are whole commands.
    /// </summary>
    public static class DmccSettings
    {
        public static readonly string[] Trigger =
        {
            "TRIGGER.TYPE", "BUTTON.TRIGGER", "BUTTON.TUNE", "INPUT.FUNCTION", "TRIGGER.DELAY-TYPE",
            "TRIGGER.END-DELAY", "TRIGGER.START-DELAY", "BEEP.GOOD", "LIGHT.EXPOSURE", "TRIGGER.INTERVAL-MODE",
            "TRIGGER.INTERVAL", "DECODER.MAX-TIME", "TRIGGER.ENCODER-RESOLUTION", "TRIGGER.ENCODER-DEBOUNCE"
        };

        /// <summary>
        /// IMAGE.FOV-ENABLE, IMAGE.FOV and IMAGE.BUFFER-SIZE each appear twice, once as a whole
        /// GET&gt; command and once as a bare name, at different indexes; inserting or moving any
        /// entry shifts every later index the caller uses.
        /// </summary>
        public static readonly string[] Image =
        {
            "GET>IMAGE.FOV-ENABLE", "IMAGE.FORMAT", "IMAGE.MIRROR-VERTICAL", "IMAGE.SIZE", "IMAGE.MIRROR-HORIZONTAL",
            "GET>IMAGE.FOV", "IMAGE.FOV", "IMAGE.FOV-ENABLE", "IMAGE.FOV-TRAIN", "CAMERA.GAIN", "IMAGE.HDR",
            "GET>IMAGE.BUFFER-SIZE", "IMAGE.BUFFER-SIZE"
        };

        public static readonly string[] ScriptParams = { "{SET(1234)}", "{GET(1234)}", "SCRIPT.ENABLE", "SCRIPT.LOAD" };

        public static readonly string[] FormatComms =
        {
            "GET>FORMAT.MODE", "GET>COMM.SCRIPT-ENABLE", "FORMAT.MODE", "FORMAT.SCRIPT", "COMM.SCRIPT-ENABLE", "COMM.SCRIPT"
        };

        public static readonly string[] Multiscan = { "MULTISCAN.MODE", "GET>MULTISCAN.MODE", "MULTISCAN.GROUP-NAME" };

        public static readonly string[] Ptp = { "GET>PTP.ENABLE", "PTP.SYNC", "PTP.ENABLE", "PTP.SLAVE-ONLY" };
    }
}
