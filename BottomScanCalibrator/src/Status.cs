/*
 * Three-state switch with Off at 0, On at 1 and NoChange at -1.
 */
namespace BottomScanCalibrator
{
    public enum Status
    {
        NoChange = -1, Off = 0, On = 1
    }
}
