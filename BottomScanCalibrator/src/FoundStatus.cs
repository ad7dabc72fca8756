/*
 * Five status values, from Found at 0, which is the default, through OutsideImage at 4.
 */
namespace BottomScanCalibrator
{
    public enum FoundStatus
    {
        Found, Expected, NearDataMatrix, NearFovEdge, OutsideImage
    }
}
