namespace BottomScanSetupTool
{
    internal static class Constants
    {
        internal const string INFO_VALUE_FORMAT = "{0:0.000}";
        internal const string ASSIGN_VALUE_FORMAT = "{0}";
        internal const string EXPO_INFOLBL = "Exposure (us)";
        internal const string IMGHEIGHT_INFOLBL = "Image height (mm)";
        // Pause between the two input line toggles, in ms.
        internal const int QUICK_ACTION_DELAY = 500;
        // Time all readers together get to toggle their input lines, in ms.
        internal const int INPUT_LINE_TOGGLE_TIMEOUT = 30000;
    }
}
