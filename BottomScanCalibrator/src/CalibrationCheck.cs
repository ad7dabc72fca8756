/*
 * Calibration check kinds, plus a severity ordered Pass, Marginal and Fail as 0, 1 and 2.
 */
namespace BottomScanCalibrator
{
    public enum CalibrationCheckType
    {
        AcquisitionTime, StitcherTime, DecoderTime, MaxCodeSize, ExposureTime, SliceOverlap
    }
    public enum CalibrationCheckSeverity
    {
        Pass, Marginal, Fail
    }
}
