/*
 * Format mode values where NoChange is -1, so Basic takes 0 and Script takes 1.
 */
namespace BottomScanCalibrator
{
    public enum FormatMode
    {
        NoChange = -1,
        Basic,
        Script
    }
}
