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
            // The 15000 passed with the displayed image is the time limit for the perspective
            // calibration run on it.
            RunPerspectiveTool2(Calibrator, display.Image, 15000);
        }

        private void RefreshPerspectiveResults(object state)
        {
            UpdatePerspectiveToolResults(IsPerspectiveReady(Calibrator));
        }

        private void RefreshRollResults(object state)
        {
            UpdateOverlay(IsRollReady(Calibrator));
        }

        private void RunStitchingCalibration()
        {
            // The displayed image is cast to CogImage8Grey, so a display holding any other image
            // type makes this cast throw.
            StitcherCalibrationResult = (StitcherCalibrationResult)CalculateStitcherCalibration2(StitchingTrainer, (CogImage8Grey)display.Image, SdsResult, null);
        }
    }
}
