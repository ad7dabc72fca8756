/*
 * Roll direction values with None at 0, making None the default.
 */
namespace BottomScanCalibrator
{
    public enum BSRollDirection
    {
        None, CW, CCW
    }
}
