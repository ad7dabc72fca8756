/*
 * Direction values with Unknown at 0, so an unset field reads as Unknown.
 */
namespace BottomScanCalibrator
{
    public enum BSDirection
    {
        Unknown, Upstream, Downstream
    }
}
