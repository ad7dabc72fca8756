/*
 * Image size steps from Full at 0 to SixtyFourth at 3, with NoChange at -1.
 */
namespace BottomScanCalibrator
{
    public enum ImageSize
    {
        NoChange = -1,
        Full = 0,
        Quarter = 1,
        Sixteenth = 2,
        SixtyFourth = 3
    }
}
