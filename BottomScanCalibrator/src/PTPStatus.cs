/*
 * Ten status values with Unknown at 0, so an unset field reads as Unknown.
 */
namespace BottomScanCalibrator
{
    public enum PTPStatus
    {
        Unknown, Init, Faulty, Disabled, Listening, PreMaster, Master, Passive, Uncalibrated, Slave
    }
}
