/*
 * Grades a scanner configuration through six independent checks, each rated Pass, Marginal or
 * Fail, and returns them in a fixed order. The timing checks compare the slice interval, taken
 * from encoder travel and belt speed, with acquisition, stitching and decoder needs. The other
 * checks hold exposure, decoder overlap and slice overlap against fixed thresholds.
 * CalibrationCheck pairs a check type with its severity and gives the text that tells how to
 * correct it. The checks share no state.
 */
using BottomScanCalibrator.Parameters;
using System.Collections.Generic;

namespace BottomScanCalibrator
{
    /// <summary>
    /// Measures timing performance along with a sample of the H/W to ensure that target parameters are being met
    /// </summary>
    public abstract class PerformanceInspector
    {
        public static List<CalibrationCheck> InspectPerformance(BSSystemParameters systemParameters, BSCameraParameters cameraParameters)
        {
            // The list order is fixed, but no check depends on another.
            return new List<CalibrationCheck>
            {
                CheckAcquisitionTime(systemParameters),
                CheckStitchTime(systemParameters),
                CheckDecodeTime(systemParameters, cameraParameters),
                CheckMaxCodeSize(cameraParameters),
                CheckLightExposure(systemParameters),
                CheckSliceOverlap(systemParameters, cameraParameters),
            };
        }

        /// <summary>
        /// Gets the amount of time each slice takes to acquire in 
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static double TimePerSlice(BSSystemParameters parameters)
        {
            // Both device constants are in microseconds and are added before the result is
            // converted to milliseconds.
            double rowTime_us = BSConstants.GetSensorRowTime_us(parameters.DeviceType);
            double overHeadTime_us = BSConstants.GetAcquisitionOverheadTime_us(parameters.DeviceType);
            //Acq / row / parms
            double acqTime_us = rowTime_us * parameters.FoVHeight_px + overHeadTime_us;
            // Exposure gets 10 µs of padding, and all three terms are in ms, so the result can be
            // compared with IntervalTimeAtBeltSpeed: millimetres divided by metres per second also
            // gives milliseconds.
            return acqTime_us / 1000 + (parameters.Exposure_us + 10d) / 1000 + BSConstants.AcquisitionOverhead_ms;
        }

        /// <summary>
        /// Gets the interval based on belt speed and encoder resolution, see EncoderUtilities
        /// </summary>
        public static double IntervalTimeAtBeltSpeed(BSSystemParameters parameters) => parameters.EncoderResolution_mm / parameters.BeltSpeed_mps;

        public static CalibrationCheck CheckAcquisitionTime(BSSystemParameters parameters)
        {
            // This is the spare time per slice in ms. Below 0 the check fails, from 0 up to 1 it
            // is Marginal, and from 1 upward it passes.
            double lifeFactor = IntervalTimeAtBeltSpeed(parameters) - TimePerSlice(parameters);
            return new CalibrationCheck
            {
                Type = CalibrationCheckType.AcquisitionTime,
                Severity = lifeFactor < 1 ? lifeFactor < 0 ? CalibrationCheckSeverity.Fail : CalibrationCheckSeverity.Marginal : CalibrationCheckSeverity.Pass
            };
        }

        public static CalibrationCheck CheckStitchTime(BSSystemParameters parameters)
        {
            // A fixed 7 ms is taken from the interval, so a 7.5 ms interval leaves 0.5 and is
            // rated Marginal.
            double lifeFactor = IntervalTimeAtBeltSpeed(parameters) - 2 - 5;

            return new CalibrationCheck
            {
                Type = CalibrationCheckType.StitcherTime,
                Severity = lifeFactor < 1 ? lifeFactor < 0 ? CalibrationCheckSeverity.Fail : CalibrationCheckSeverity.Marginal : CalibrationCheckSeverity.Pass,
            };
        }

        public static CalibrationCheck CheckDecodeTime(BSSystemParameters systemParameters, BSCameraParameters cameraParameters)
        {
            // A null overlap is treated as 0 when the timeout is computed.
            double decoderTimeout = systemParameters.GetDecoderTimeout_ms(cameraParameters.DecoderImageOverlap ?? 0);
            double minTime = BSConstants.GetMinDecodeTime_ms(systemParameters.DeviceType);
            // The check passes only if 90% of the timeout still beats the minimum. With a timeout
            // of 100 and a minimum of 95 the rating is Marginal, because 90 is not above 95 but
            // 100 is.
            return new CalibrationCheck
            {
                Type = CalibrationCheckType.DecoderTime,
                Severity = decoderTimeout * 0.9 > minTime ? CalibrationCheckSeverity.Pass : decoderTimeout > minTime ? CalibrationCheckSeverity.Marginal : CalibrationCheckSeverity.Fail
            };
        }

        /// <summary>
        /// Checks that the decoder image overlap stays below the sensor size
        /// </summary>
        public static CalibrationCheck CheckMaxCodeSize(BSCameraParameters cameraParameters)
        {
            const int cognexCCDSize = 2448;
            // Overlaps from 2448 to 3059 are Marginal, because 0.8 times the overlap stays under
            // 2448. For example, 2800 gives 2240. A null overlap fails both comparisons and is
            // rated Fail.
            return new CalibrationCheck
            {
                Type = CalibrationCheckType.MaxCodeSize,
                Severity = cameraParameters.DecoderImageOverlap < cognexCCDSize ? CalibrationCheckSeverity.Pass :
                    cameraParameters.DecoderImageOverlap * 0.8 < cognexCCDSize ? CalibrationCheckSeverity.Marginal : CalibrationCheckSeverity.Fail
            };
        }

        /// <summary>
        /// Currently this measures based on preferred strobing setup, we need to support additional configurations
        /// Ref: Very old spreadsheet "Strobe Exposure Times"
        /// </summary>
        public static CalibrationCheck CheckLightExposure(BSSystemParameters parameters)
        {
            // Pass needs at least 35 µs. Anything between BSConstants.MinExposure_us and 35 is
            // Marginal.
            return new CalibrationCheck
            {
                Type = CalibrationCheckType.ExposureTime,
                Severity = parameters.Exposure_us >= 35 ? CalibrationCheckSeverity.Pass : parameters.Exposure_us >= BSConstants.MinExposure_us ? CalibrationCheckSeverity.Marginal : CalibrationCheckSeverity.Fail
            };
        }

        /// <summary>
        /// Ensures that slice overlap is sufficient
        /// </summary>
        public static CalibrationCheck CheckSliceOverlap(BSSystemParameters systemParameters, BSCameraParameters cameraParameters)
        {
            // A null TransY makes the difference null, so it becomes 0 and the check fails.
            int overlap = (systemParameters.FoVHeight_px - cameraParameters.TransY) ?? 0;
            const int recommendedMinFov = 69;
            // For example, a FoV of 200 px with a TransY of 133 leaves 67 px: this is not above 69
            // but is at least 64, so it is Marginal.
            return new CalibrationCheck
            {
                Type = CalibrationCheckType.SliceOverlap,
                Severity = overlap > recommendedMinFov ? CalibrationCheckSeverity.Pass : overlap >= 64 ? CalibrationCheckSeverity.Marginal : CalibrationCheckSeverity.Fail
            };
        }
    }

    public class CalibrationCheck
    {
        public CalibrationCheckType Type { get; set; }

        public CalibrationCheckSeverity Severity { get; set; }

        /// <summary>
        /// Describes the corrective action to apply to a calibrator when an alert is raised
        /// </summary>
        public string GetCorrectiveAction()
        {
            // A type with no case keeps this empty text, so the result is just ".".
            string message = "";
            switch (Type)
            {
                case CalibrationCheckType.AcquisitionTime:
                    message = "Unit will shut off.  Ensure enough time between triggers to move to the next position, reduce number of triggers per slice, check centered lines, adjust belt speed";
                    break;
                case CalibrationCheckType.DecoderTime:
                    message = "Decoder time is too short.  Reduce decoder image overlap or adjust belt speed";
                    break;
                case CalibrationCheckType.MaxCodeSize:
                    message = "Decoder image overlap is too large for the sensor.  Reduce the maximum code size";
                    break;
                case CalibrationCheckType.ExposureTime:
                    message = "Increase exposure time.  Increased exposure results in blurrier images but can elliminate striping";
                    break;
                case CalibrationCheckType.SliceOverlap:
                    message = "Decrease your transY parameter until yellow lines are centered on the light emitting window.  Alternately, increase FoV height";
                    break;
                case CalibrationCheckType.StitcherTime:
                    message = "Unit will shut off.  Ensure enough time between triggers to move to the next position, reduce number of triggers per slice, check centered lines, adjust belt speed";
                    break;
            }

            // None of the messages ends with a period, so this adds exactly one.
            return $"{message}.";
        }
    }
}
