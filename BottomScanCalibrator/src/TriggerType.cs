/*
 * Trigger modes Single through Continuous at 0 to 5, with NoChange at -1.
 */
namespace BottomScanCalibrator
{
    public enum TriggerType
    {
        NoChange = -1,
        Single = 0,
        Presentation = 1,
        Manual = 2,
        Burst = 3,
        Self = 4,
        Continuous = 5
    }
}
