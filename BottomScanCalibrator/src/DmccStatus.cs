/*
 * Status values where Unsent is -1, so OK takes 0 and Error takes 1.
 */
namespace BottomScanCalibrator
{
    public enum DmccStatus
    {
        Unsent = -1, OK, Error
    }
}
