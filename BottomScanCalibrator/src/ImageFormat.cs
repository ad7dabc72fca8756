/*
 * Image encoding choices Bitmap, JPEG and PNG at 0 to 2, with NoChange at -1.
 */
namespace BottomScanCalibrator
{
    public enum ImageFormat
    {
        NoChange = -1,
        Bitmap = 0,
        JPEG = 1,
        PNG = 2
    }
}
