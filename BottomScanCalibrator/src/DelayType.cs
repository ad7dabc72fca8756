/*
 * Delay modes with None, Time and Distance at 0 to 2, and NoChange set apart at -1.
 */
namespace BottomScanCalibrator
{
    public enum DelayType
    {
        NoChange = -1,
        None = 0,
        Time = 1,
        Distance = 2
    }
}
