/*
 * Mode values Off, On and Master at 0 to 2, with NoChange at -1.
 */
namespace BottomScanCalibrator
{
    public enum MSMode
    {
        NoChange = -1,
        Off = 0,
        On = 1,
        Master = 2
    }
}
