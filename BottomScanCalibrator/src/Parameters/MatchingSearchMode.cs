/*
 * Matching search strategies Local, Exhaustive and ExhaustiveThenLocal, given the explicit values
 * 0 to 2.
 */
namespace BottomScanCalibrator.Parameters
{
    public enum MatchingSearchMode
    {
        Local = 0x00,
        Exhaustive = 0x01,
        ExhaustiveThenLocal = 0x02,
    }
}
