/*
 * Interval mode with Time at 0 and Distance at 1, numbered unlike DelayType, and NoChange at -1.
 */
namespace BottomScanCalibrator
{
    public enum IntervalMode
    {
        NoChange = -1,
        Time = 0,
        Distance = 1
    }
}
