/*
 * Runs calibration on the displayed image, perspective through Calibrator and stitching through
 * StitchingTrainer into StitcherCalibrationResult; two refresh handlers forward Calibrator's
 * readiness flags to the display updates.
 */
using BottomScanCalibrator;
using Cognex.VisionPro;
using Cognex.VisionPro.CalibFix;
using Cognex.VisionPro.Display;
using Cognex.VisionPro.ImageFile;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument : UserControl
    {
        private void RunCalibration()
        {
            // The timeout passed with the displayed image is the time limit for the perspective
            // calibration run on it.
            Calibrator.RunPerspectiveTool(display.Image, BSConstants.DefaultPerspectiveToolTimeout_ms);
        }

        /// <summary>
        /// The state argument is unused; only the readiness flag is forwarded.
        /// </summary>
        private void RefreshPerspectiveResults(object state)
        {
            UpdatePerspectiveToolResults(Calibrator.IsPerspectiveReady);
        }

        private void RefreshRollResults(object state)
        {
            UpdateOverlay(Calibrator.IsRollReady);
        }

        private void RunStitchingCalibration()
        {
            // The cast throws InvalidCastException unless the displayed image is a CogImage8Grey.
            StitcherCalibrationResult = StitchingTrainer.CalculateStitcherCalibration((CogImage8Grey)display.Image, SdsResult, null);
        }
    }
}
