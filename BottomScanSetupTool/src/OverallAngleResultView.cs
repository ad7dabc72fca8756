/*
 * Shows an overall calibration result on the inherited angle view: it derives a verdict text and
 * colour from the result's tolerance status, formats pan, tilt, roll and resolution into their
 * labels, and passes each label its own fail flag through UpdateLabel. The constructor prepares
 * the string lookup that every label text is read from.
 */
using System.Drawing;
using BottomScanCalibrator;

namespace BottomScanSetupTool
{
    public class OverallAngleResultView : AngleResultView
    {
        /// <summary>
        /// Both initializers run here, so the string lookup used by UpdateResults is already set up
        /// once an instance exists.
        /// </summary>
        public OverallAngleResultView()
        {
            ResourceStrings.StringLookup.Initialize();
            Bootstrap.StartupState.Initialize();
        }

        internal void UpdateResults(BSCalibratorSystemResult result)
        {
            string labelText;
            // Red is the default, and only Pass switches to green, so Critical, other failures and
            // the empty Undefined verdict all stay red.
            Color labelColor = Color.Red;
            // A null result leaves the status at Undefined, which gives an empty verdict.
            BSToleranceStatus status = BSToleranceStatus.Undefined;
            if (result != null)
            {
                status = result.SystemToleranceStatus;
            }

            // Critical is tested as a flag before the exact Pass and Undefined comparisons, so a
            // status that carries Critical among other bits still gets the Critical verdict.
            if (status.HasFlag(BSToleranceStatus.Critical)) labelText = ResourceStrings.StringLookup.GetString(370);
            else if (status == BSToleranceStatus.Pass)
            {
                labelText = ResourceStrings.StringLookup.GetString(120);
                labelColor = Color.Green;
            }
            else if (status == BSToleranceStatus.Undefined) labelText = "";
            else labelText = ResourceStrings.StringLookup.GetString(108);

            ResetFonts();

            if (result != null)
            {
                // A NaN value leaves its label empty instead of printing a formatted number; all
                // three angles share one format string.
                labelPan.Text = !double.IsNaN(result.SystemPan) ? string.Format(ResourceStrings.StringLookup.GetString(68), result.SystemPan) : "";
                labelTilt.Text = !double.IsNaN(result.SystemTilt) ? string.Format(ResourceStrings.StringLookup.GetString(68), result.SystemTilt) : "";
                labelRoll.Text = !double.IsNaN(result.SystemConveyorRoll) ? string.Format(ResourceStrings.StringLookup.GetString(68), result.SystemConveyorRoll) : "";

                // Both values must be present even though only one is shown, so a NaN in the unit
                // that is not displayed still blanks the label.
                if (!double.IsNaN(result.SystemDPMM) && !double.IsNaN(result.SystemDPI))
                {
                    // When measurementSystem is Metric, the resolution is shown per millimetre; any
                    // other value shows it per inch.
                    labelDPU.Text = measurementSystem == MeasurementSystem.Metric
                        ? string.Format(ResourceStrings.StringLookup.GetString(408), result.SystemDPMM)
                        : string.Format(ResourceStrings.StringLookup.GetString(390), result.SystemDPI);
                }
                else
                {
                    labelDPU.Text = "";
                }

                // Each value label gets only the fail flag that matches its own measurement.
                UpdateLabel(ref labelPan, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailPan));
                UpdateLabel(ref labelTilt, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailTilt));
                UpdateLabel(ref labelDPU, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailResolution));
                UpdateLabel(ref labelRoll, result.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailRoll));

                lblAngleResult.Text = labelText;
                // The verdict is set bold whatever the status, even when its text is empty.
                lblAngleResult.Font = boldFont;
                lblAngleResult.ForeColor = labelColor;
            }
            else
            {
                // With no result, the verdict and all four value labels are cleared.
                lblAngleResult.Text = "";
                labelPan.Text = "";
                labelTilt.Text = "";
                labelRoll.Text = "";
                labelDPU.Text = "";
            }
        }
    }
}
