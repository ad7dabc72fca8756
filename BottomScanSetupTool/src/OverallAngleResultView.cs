using System.Drawing;
using BottomScanCalibrator;

namespace BottomScanSetupTool
{
    public class OverallAngleResultView : AngleResultView
    {
        public OverallAngleResultView()
        {
            InitializeResources();
            InitializeLookAndFeel();
        }

        internal void UpdateResults(BSCalibratorSystemResult result)
        {
            string labelText;
            // Red is the default, and only an exact Pass turns the verdict green; any other
            // combination of bits keeps it red.
            Color labelColor = Color.Red;
            // A null result leaves the status at None, which gives an empty verdict.
            BSToleranceStatus bsat = BSToleranceStatus.Undefined;
            if (result != null)
            {
                bsat = result.SystemToleranceStatus;
            }

            // NotValid is tested as a flag before the exact Pass and None comparisons, so a status
            // that carries NotValid among other bits still reads as not valid.
            if (bsat.HasFlag(BSToleranceStatus.Critical)) labelText = GetText2(370);
            else if (bsat == BSToleranceStatus.Pass)
            {
                labelText = GetText2(120);
                labelColor = Color.Green;
            }
            else if (bsat == BSToleranceStatus.Undefined) labelText = "";
            else labelText = GetText2(108);

            // Fonts are reset before the out-of-tolerance labels are marked, so a flag from a
            // previous result does not linger on a value that now passes.
            ResetFonts();

            if (result != null)
            {
                // A NaN angle is shown as blank rather than formatted.
                labelPan.Text = !double.IsNaN(result.SystemPan) ? string.Format(GetText2(68), result.SystemPan) : "";
                labelTilt.Text = !double.IsNaN(result.SystemTilt) ? string.Format(GetText2(68), result.SystemTilt) : "";
                labelRoll.Text = !double.IsNaN(result.SystemConveyorRoll) ? string.Format(GetText2(68), result.SystemConveyorRoll) : "";

                // Both resolutions must be present, because the unit setting chooses which of the
                // two is shown.
                if (!double.IsNaN(result.SystemDPMM) && !double.IsNaN(result.SystemDPI))
                {
                    // When measurementSystem is Metric, the resolution is shown per millimetre; any
                    // other value shows it per inch.
                    labelDPU.Text = measurementSystem == MeasurementSystem.Metric
                        ? string.Format(GetText2(408), result.SystemDPMM)
                        : string.Format(GetText2(390), result.SystemDPI);
                }
                else
                {
                    labelDPU.Text = "";
                }

                UpdateLabel(ref labelPan, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailPan));
                UpdateLabel(ref labelTilt, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailTilt));
                UpdateLabel(ref labelDPU, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailResolution));
                UpdateLabel(ref labelRoll, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailRoll));

                lblAngleResult.Text = labelText;
                lblAngleResult.Font = boldFont;
                lblAngleResult.ForeColor = labelColor;
            }
            else
            {
                lblAngleResult.Text = "";
                labelPan.Text = "";
                labelTilt.Text = "";
                labelRoll.Text = "";
                labelDPU.Text = "";
            }
        }

        private static string GetText2(int id)
        {
            return ResourceStrings.StringLookup.GetString(id);
        }

        internal static void InitializeResources()
        {
            ResourceStrings.StringLookup.Initialize();
        }

        internal static void InitializeLookAndFeel()
        {
            Bootstrap.StartupState.Initialize();
        }
    }
}
