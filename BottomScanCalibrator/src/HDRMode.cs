/*
 * HDR mode values Off, Global and Local at 0 to 2, with NoChange at -1.
 */
namespace BottomScanCalibrator
{
    public enum HDRMode
    {
        NoChange = -1,
        Off = 0,
        Global = 1,
        Local = 2
    }
}
