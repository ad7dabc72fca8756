/*
 * Shows the outcome of a bottom-scan calibration for up to six readers: a row per reader, an
 * overall row, tooltips on the column headings, a roll-direction picture, per-leg correction
 * labels and an exportable text log. RefreshDevicesAsync drives it. It records reader names and
 * builds a new SystemResult on a worker thread, where it also computes the resolution and leg
 * corrections if any reader is perspective-ready. It then posts back to the UI thread to reset the
 * controls, fill the rows and redraw the status group. Every SystemResult assignment also queues a
 * tooltip refresh through the context captured at construction. The legs combo and
 * ToImperial/ToMetric only relabel existing values, and new numbers come only from the next
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanSetupTool.Properties;
using DevComponents.DotNetBar;

namespace BottomScanSetupTool
{
    /// <summary>
    /// The result is replaced by the constructor, Reset and the refresh path, while ToImperial,
    /// ToMetric and SetStatusMessage only change labels.
    /// </summary>
    public class SetupAnglesDisplay : UserControl
    {
        /// <summary>
        /// Reader rows in index order 1 to 6. RefreshDevicesAsync puts device i into element i, so
        /// the device order decides which row a device fills, not the flow-panel order, where
        /// Reader 4 sits above Reader 3.
        /// </summary>
        readonly List<AngleResultView> resultViews;
        /// <summary>
        /// Device names in the order of the last refreshed device list. It stays null until the
        /// first RefreshDevicesAsync, and the log builder reads it by the same index as the reader
        /// differentials.
        /// </summary>
        List<string> readerNames;
        readonly SynchronizationContext uiContext;
        SystemResult _systemResult;
        /// <summary>
        /// Percentage offset from nominal resolution, written on the worker thread by
        /// UpdateSystemUIAsync. It starts at zero, which the resolution label shows as "-".
        /// </summary>
        double _resolutionCorrection;
        /// <summary>
        /// One rotation value per leg label, with index 0 for "grptxt1", and zero means that leg
        /// needs no turn. It starts empty, so until a calculation runs only the reference label is
        /// rewritten.
        /// </summary>
        List<double> readerCorrections = new List<double>();
        /// <summary>
        /// Reference leg from the combo, 1 to 4. Its number is both the suffix of a "grptxt" label
        /// name and an input to the correction calculation.
        /// </summary>
        BSConstants.SystemLegs systemLegs;
        /// <summary>
        /// Picks DPI or DPMM text in the tooltips, and any value other than Metric is treated as
        /// imperial there.
        /// </summary>
        MeasurementSystem measurementSystem;

        /// <summary>
        /// One tooltip per heading label. The infos attached in the constructor are fetched again
        /// with GetSuperTooltip each time UpdateOverallResult rewrites their footer or body.
        /// </summary>
        readonly SuperTooltip systemPanSuperTooltip = new SuperTooltip();
        readonly SuperTooltip systemTiltSuperTooltip = new SuperTooltip();
        readonly SuperTooltip systemRollSuperTooltip = new SuperTooltip();
        readonly SuperTooltip systemDPISuperTooltip = new SuperTooltip();
        readonly SuperTooltip toleranceStatusSuperTooltip = new SuperTooltip();

        IContainer components;
        Label lblLegCorrectionsTitle;
        Label lblLeg1Correction;
        Label lblLeg2Correction;
        Label lblLeg3Correction;
        Label lblLeg4Correction;
        Button btnExport;
        PictureBox pbSystemRoll;
        AngleResultView rvReader5;
        AngleResultView rvReader4;
        AngleResultView rvReader3;
        AngleResultView rvReader2;
        AngleResultView rvReader1;
        OverallAngleResultView rvOverallResult;
        Label labelSystemDPMM;
        AngleResultView rvReader6;
        Label labelSystemLegs;
        ComboBox comboSystemLegs;
        TableLayoutPanel tableLayoutPanel;
        Label labelSystemPan;
        Label labelSystemTilt;
        Label labelConveyorRoll;
        Label labelSystemDPI;
        Label labelToleranceStatus;
        GroupBox groupBoxSystemStatus;
        Label lblResolutionAverageDPMM;
        Label lblStatusMessage;
        PictureBox pbDownArrow;
        PictureBox pbUpArrow;
        Label lblCommunicationStatus;
        FlowLayoutPanel flowLayoutPanel;

        /// <summary>
        /// Read on the UI thread and assigned on the worker in UpdateSystemUIAsync. Each
        /// assignment, even of a fresh empty result, queues a tooltip refresh.
        /// </summary>
        public SystemResult SystemResult
        {
            get => _systemResult;
            private set
            {
                _systemResult = value;

                // Update the tooltips.
                UpdateOverallResult();
            }
        }

        /// <summary>
        /// Null when either SystemResult or its OverallResult is null, and the export button and
        /// the log builder test this before reading any value.
        /// </summary>
        BSCalibratorSystemResult SystemOverallResult => this.SystemResult?.OverallResult;

        public SetupAnglesDisplay()
        {
            // Captured here so later posts reach the thread that created the control; the control
            // must therefore be constructed on the UI thread.
            uiContext = SynchronizationContext.Current;
            InitializeComponent();
            // Assigning through the property also queues the initial tooltip footers, so they show
            // "N/A" until results arrive.
            SystemResult = new SystemResult();
            DoubleBuffered = true;

            // Create the list of result views.
            resultViews = new List<AngleResultView>() { rvReader1, rvReader2, rvReader3, rvReader4, rvReader5, rvReader6 };

            // Populate the combobox.
            comboSystemLegs.DataSource = new List<int> { 1, 2, 3, 4 };
            // The combo holds ints, so the selected item is unboxed to int before the cast to the
            // legs enum; 4 is the default reference leg.
            comboSystemLegs.SelectedItem = 4;
            systemLegs = (BSConstants.SystemLegs)comboSystemLegs.SelectedItem;

            // Configure tooltips.
            systemPanSuperTooltip.SetSuperTooltip(labelSystemPan, new SuperTooltipInfo { HeaderText = "System Pan", BodyText = string.Format("Pan correction is transformed from the first reader, which is the reader closest to the belt." + "\nIt is the average correction of all the individual reader pan corrections.", 1.5), FooterText = "No Data", Color = eTooltipColor.Default });
            systemTiltSuperTooltip.SetSuperTooltip(labelSystemTilt, new SuperTooltipInfo { HeaderText = "System Tilt", BodyText = string.Format("System Tilt correction is transformed from the first reader." + "\nIt is the average correction of all the individual reader tilt corrections.", 1.5), FooterText = "No Data", Color = eTooltipColor.Default });
            systemRollSuperTooltip.SetSuperTooltip(labelConveyorRoll, new SuperTooltipInfo { HeaderText = "System Roll", BodyText = string.Format("System Roll correction is transformed from the first reader." + "\nIt is the average correction of all the individual reader roll corrections.", 1d), FooterText = "No Data", Color = eTooltipColor.Default });
            systemDPISuperTooltip.SetSuperTooltip(labelSystemDPI, new SuperTooltipInfo { HeaderText = "System DPMM", BodyText = "Resolution of the combined readers.", FooterText = "No Data", Color = eTooltipColor.Default });
            toleranceStatusSuperTooltip.SetSuperTooltip(labelToleranceStatus, new SuperTooltipInfo { HeaderText = "Tolerance Status", BodyText = "Shows whether the system corrections are within tolerance.", FooterText = "No Data" });
        }

        /// <summary>
        /// Returns every displayed value to its empty state inside one layout suspension. Passing
        /// false keeps SystemResult so RefreshDevicesAsync can refill the rows from the result it
        /// just built. Row visibility and titles are left as they were.
        /// </summary>
        public void Reset(bool resetSystemResult = true)
        {
            SuspendLayout();
            {
                // Refresh details.
                lblLeg1Correction.Text = lblLeg2Correction.Text = lblLeg3Correction.Text = lblLeg4Correction.Text = "-";
                pbSystemRoll.Image = Resources.nopan;
                rvOverallResult.ResetFonts();
                rvOverallResult.ResetLabels();
                pbUpArrow.Visible = false;
                pbDownArrow.Visible = false;
                lblCommunicationStatus.Visible = false;

                foreach (var angleResultView in resultViews)
                {
                    angleResultView.ResetLabels();
                    angleResultView.ResetFonts();
                }
                // A fresh empty result also sends the tooltip footers back to "N/A" through the
                // property setter.
                if (resetSystemResult)
                {
                    SystemResult = new SystemResult();
                }
            }
            ResumeLayout();
        }

        /// <summary>
        /// Maps the overall roll direction to one of three images, and no data and a None direction
        /// share the same image.
        /// </summary>
        void UpdateSystemRollMessage()
        {
            Bitmap bmp;
            BSRollDirection? result;
            // SystemResult can be null after Reset replaces it, and OverallResult stays null until
            // device results exist; both map to the no-data image.
            if (this.SystemResult?.OverallResult is null)
                result = null;
            else
                result = this.SystemResult?.OverallResult?.SystemRollDirection;
            switch (result)
            {
                // No data.
                case null:
                    bmp = Properties.Resources.nopan;
                    break;

                case BSRollDirection.None:
                    bmp = Properties.Resources.nopan;
                    break;

                case BSRollDirection.CW:
                    bmp = Properties.Resources.cwpan;
                    break;

                // Reader counter clockwise.
                case BSRollDirection.CCW:
                    bmp = Properties.Resources.ccwpan;
                    break;

                // Any roll direction not listed here throws, so new enum members need a case.
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), "Unknown roll direction.");
            }

            pbSystemRoll.Image = bmp;
        }

        /// <summary>
        /// Joins the four leg label texts in leg order with "|". After Reset this returns
        /// "-|-|-|-", and after a refresh it carries the shown text, such as "Reader #1 [CLOCKWISE
        /// 0.5°]".
        /// </summary>
        public string GetLegCorrections()
        {
            return lblLeg1Correction.Text + "|" + lblLeg2Correction.Text + "|" + lblLeg3Correction.Text + "|" + lblLeg4Correction.Text;
        }

        /// <summary>
        /// Each reader line adds that reader's differential to the system value. For example, a
        /// system pan of 1.20 and a differential of -0.45 logs 0.75. Reader names come from the
        /// last RefreshDevicesAsync and must have at least as many entries as ReaderDifferentials.
        /// </summary>
        string CreateBeltCorrectionsLog()
        {
            var result = SystemOverallResult;
            if (result == null)
                return "No results";

            // Only a status equal to Pass logs "True", and any other value, including combined
            // flags, logs "False".
            string toleranceStatus = result.SystemToleranceStatus == BSToleranceStatus.Pass ? "True" : "False";
            string log = "Tolerance Status: " + toleranceStatus + Environment.NewLine;
            log += Environment.NewLine;
            log += "==============Belt corrections result==============" + Environment.NewLine;
            log += "===================================================" + Environment.NewLine;
            log += string.Format("System Pan: {0:F2}", result.SystemPan) + Environment.NewLine;
            log += string.Format("System Tilt: {0:F2}", result.SystemTilt) + Environment.NewLine;
            log += string.Format("System Conveyor Roll: {0:F2}", result.SystemConveyorRoll) + Environment.NewLine;
            // The count comes from the differentials, so names beyond that count are not used.
            for (int i = 0; i < result.ReaderDifferentials.Count; i++)
            {
                var readerDifferential = result.ReaderDifferentials[i];
                var readerName = readerNames[i];
                log += Environment.NewLine;
                log += readerName + " Pan: " + string.Format("{0:F2}", (result.SystemPan + readerDifferential.Pan)) + Environment.NewLine;
                log += readerName + " Tilt: " + string.Format("{0:F2}", (result.SystemTilt + readerDifferential.Tilt)) + Environment.NewLine;
                log += readerName + " Conveyor Roll: " + string.Format("{0:F2}", (result.SystemConveyorRoll + readerDifferential.ConveyorRoll)) + Environment.NewLine;
            }
            // The leg lines are copied from the on-screen labels, so the log matches whatever the
            // legs combo last labelled, including the reference marker.
            log += Environment.NewLine;
            log += "System Status Tab" + Environment.NewLine;
            log += this.lblLeg1Correction.Text + Environment.NewLine;
            log += this.lblLeg2Correction.Text + Environment.NewLine;
            log += this.lblLeg3Correction.Text + Environment.NewLine;
            log += this.lblLeg4Correction.Text + Environment.NewLine;

            return log;
        }

        /// <summary>
        /// Exports only when an overall result exists. The user picks the path, and the log is
        /// built at the moment of saving from the current labels and result.
        /// </summary>
        void BtnExport_Click(object sender, EventArgs e)
        {
            if (SystemOverallResult == null)
            {
                MessageBox.Show(@"There is no systems status to export.");
                return;
            }

            // The file name embeds DateTime.Now in a fixed format that holds no '/' or ':'.
            var toleranceStatus = SystemOverallResult.SystemToleranceStatus == BSToleranceStatus.Pass ? "Valid" : "OutOfSpec";
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Text File (.txt)|*.txt",
                Title = @"Export Belt Corrections Log",
                FileName = string.Format("BottomScanToolLog-{0}-{1:yyyy-MM-dd_HH-mm-ss}", toleranceStatus, DateTime.Now)
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // A StreamWriter opened with only a path creates or overwrites the file, and the
                // using block closes it even if writing throws. An exception from writing is not
                // caught here.
                using (var sw = new StreamWriter(saveFileDialog.FileName))
                    sw.Write(CreateBeltCorrectionsLog());
            }
        }

        /// <summary>
        /// Runs on the UI thread, so it relabels from readerCorrections as the worker last replaced
        /// them.
        /// </summary>
        void ComboSystemLegs_SelectedIndexChanged(object sender, EventArgs e)
        {
            systemLegs = (BSConstants.SystemLegs)comboSystemLegs.SelectedItem;
            UpdateToleranceCorrectionsDisplay();
        }

        /// <summary>
        /// The arrows and message are driven by separate failure flags of the same status; the
        /// message shows if either flag is set.
        /// </summary>
        void UpdateReaderStatus(BSToleranceStatus status)
        {
            // Both arrows show at once when the status carries both flags, and with neither flag
            // the arrows and message are hidden again.
            pbUpArrow.Visible = status.HasFlag(BSToleranceStatus.FailPositionUp);
            pbDownArrow.Visible = status.HasFlag(BSToleranceStatus.FailPositionDown);
            lblCommunicationStatus.Visible = status.HasFlag(BSToleranceStatus.FailPositionUp) || status.HasFlag(BSToleranceStatus.FailPositionDown);
        }

        /// <summary>
        /// Imperial mode relabels the heading and clears the value cell; the tooltip uses
        /// measurementSystem the next time UpdateOverallResult runs.
        /// </summary>
        public void ToImperial()
        {
            // Every reader row switches unit, hidden ones included, and so does the overall row.
            measurementSystem = MeasurementSystem.Imperial;
            foreach (var resultView in resultViews)
            {
                resultView.ToImperial();
            }
            rvOverallResult.ToImperial();
            labelSystemDPMM.Text = "Actual Multi Reader DPI";
            labelSystemDPI.Text = "No Data";
        }

        public void ToMetric()
        {
            // The reverse of ToImperial, except the value cell returns to "-" rather than "No
            // Data".
            measurementSystem = MeasurementSystem.Metric;
            rvOverallResult.ToMetric();
            labelSystemDPMM.Text = "Actual Multi Reader DPMM";
            labelSystemDPI.Text = "-";
            foreach (var resultView in resultViews)
            {
                resultView.ToMetric();
            }
        }

        /// <summary>
        /// Writes the label directly with no marshalling, so callers must be on the UI thread.
        /// </summary>
        internal void SetStatusMessage(string message)
        {
            lblStatusMessage.Text = message;
        }

        /// <summary>
        /// async void: exceptions from UpdateSystemUIAsync are not observed by any caller.
        /// readerNames is replaced before the calculation so CreateBeltCorrectionsLog indexes names
        /// in the same order as deviceDocuments.
        /// </summary>
        internal async void RefreshDevicesAsync(List<DeviceDocument> deviceDocuments)
        {
            readerNames = deviceDocuments.Select(d => d.DeviceName).ToList();
            // A snapshot list taken before the await, and the posted block reads the readiness
            // flags from it.
            var calibrators = deviceDocuments.Select(dd => dd.Calibrator).ToList();

            // Once this completes, SystemResult holds the new result. If any reader was
            // perspective-ready, both correction fields hold new values too, ready for the posted
            // block below.
            await UpdateSystemUIAsync(deviceDocuments);

            // Continuation work is marshalled through the context captured in the constructor,
            // because the control must be touched on the UI thread.
            uiContext.Post(delegate
            {
                // Passing false keeps the result just computed, so only the labels are cleared
                // before being refilled below.
                Reset(false);
                // The loop bound comes from IndividualCameraResults while resultViews, calibrators
                // and deviceDocuments are indexed by the same i, so it relies on one result per
                // device document and at most six devices.
                for (int i = 0; i < (SystemResult?.IndividualCameraResults?.Count ?? 0); i++)
                {
                    // Rows for devices that are not ready are hidden, and rows past the result
                    // count keep whatever visibility an earlier refresh left.
                    resultViews[i].Visible = calibrators[i].IsAnyReady;
                    resultViews[i].Title = deviceDocuments[i].DeviceName;
                    resultViews[i].ApplyCalibratorResult(SystemResult.IndividualCameraResults[i]);
                }
                // Redraws the leg labels, resolution text, roll picture and overall row from the
                // fields the worker just set.
                UpdateUI();
                // OverallResult is dereferenced without a null check, so this relies on a
                // roll-ready calibrator producing an overall result.
                if (calibrators.Any(c => c.IsRollReady))
                    UpdateReaderStatus(SystemResult.OverallResult.SystemToleranceStatus);
            }, null);
        }

        /// <summary>
        /// ResumeLayout here pairs with the SuspendLayout in Reset, which RefreshDevicesAsync calls
        /// just before.
        /// </summary>
        void UpdateUI()
        {
            UpdateToleranceResolutionCorrectionsDisplay();
            UpdateToleranceCorrectionsDisplay();
            UpdateSystemRollMessage();
            rvOverallResult.UpdateResults(this.SystemResult.OverallResult);
            ResumeLayout();
        }

        void UpdateToleranceResolutionCorrectionsDisplay()
        {
            // Corrections under half a percent in either direction are shown as "-". For example,
            // 1.2 reads "increase resolution parameter by 1.2%", and -0.3 reads "-".
            if (Math.Abs(_resolutionCorrection) >= 0.5)
                lblResolutionAverageDPMM.Text = string.Format("Resolution off nominal, {0} resolution parameter by {1}%", _resolutionCorrection > 0 ? "increase" : "decrease", Math.Abs(_resolutionCorrection));
            else
                lblResolutionAverageDPMM.Text = "-";
        }

        void UpdateToleranceCorrectionsDisplay()
        {
            // The count comes from CalculateCorrections, and entry i maps to label "grptxt{i+1}".
            for (var i = 0; i < readerCorrections.Count; i++)
            {
                // An exact zero restores the plain "Reader #n" text and drops any direction
                // written by an earlier refresh.
                if (readerCorrections[i] == 0)
                {
                    // The legs labels are named "grptxt1".."grptxt4" in InitializeComponent, so
                    // the Controls lookup finds them by name; more than four corrections would
                    // return null here and throw.
                    var uncorrectedLegLabel = groupBoxSystemStatus.Controls[$"grptxt{i + 1}"];

                    uncorrectedLegLabel.Text = $"Reader #{i + 1}";
                    continue;
                }

                var legLabel = groupBoxSystemStatus.Controls[$"grptxt{i + 1}"];

                // Negative values read counter-clockwise and positive values clockwise, shown as a
                // magnitude. For example, -1.5 at index 1 gives "Reader #2 [C'CLOCKWISE 1.5°]".
                legLabel.Text = $"Reader #{i + 1} [{(readerCorrections[i] < 0 ? "C'CLOCKWISE " : "CLOCKWISE ")}{System.Math.Abs(readerCorrections[i])}°]";
            }

            // Runs after the loop so the reference leg label always overrides the correction text
            // written above for the same index; the combo holds only 1 to 4, matching the four
            // "grptxt" labels.
            groupBoxSystemStatus.Controls[$"grptxt{(int)systemLegs}"].Text = $"Reader #{(int)systemLegs} [REFERENCE]";
        }

        /// <summary>
        /// The constructor-built SystemResult is replaced from a worker thread; its setter posts
        /// the tooltip update back through uiContext.
        /// </summary>
        Task UpdateSystemUIAsync(List<DeviceDocument> deviceDocuments)
        {
            return Task.Run(() =>
            {
                // This assignment runs on the worker thread, but its setter only posts, so the
                // tooltip work itself happens on the UI thread.
                SystemResult = new SystemResult(deviceDocuments);
                // Without a perspective-ready reader the resolution average would be over an empty
                // set and throw, so both corrections keep their previous values.
                if (!deviceDocuments.Any(x => x.Calibrator.IsPerspectiveReady))
                    return;

                _resolutionCorrection = CalculateToleranceResolutionCorrections(deviceDocuments.Select(x => x.Calibrator).ToList());
                // Uses systemLegs as last set by the combo; changing the combo later only relabels
                // via UpdateToleranceCorrectionsDisplay and does not recompute these values.
                readerCorrections = CalculateToleranceCorrections(SystemResult);
            });
        }

        /// <summary>
        /// Averages DPMM only over perspective-ready readers but takes the target DPMM and Ox from
        /// the first calibrator, ready or not. Throws if none is ready, which UpdateSystemUIAsync
        /// guards against.
        /// </summary>
        double CalculateToleranceResolutionCorrections(List<BSCalibrator> calibrators)
        {
            // Readiness is checked again inside the Average call below, and both filters select
            // the same readers.
            var activeReaders = calibrators.Where(t => t.IsPerspectiveReady == true).ToList();

            // Passes the mean DPMM of ready readers, the first calibrator's TargetDPMM, twice its
            // Ox, and the class constants f and Ps. For example, readers at 7.8 and 8.0 give a
            // mean of 7.9. The returned value is the percentage the resolution label shows.
            return BSInstructionGenerator.CalculateResolutionCorrections(
                activeReaders.Where(x => x.IsPerspectiveReady).Average(x => x.DPMM),
                calibrators[0].TargetDPMM,
                calibrators[0].Ox * 2,
                BSCalibrator.f,
                BSCalibrator.Ps);
        }

        List<double> CalculateToleranceCorrections(SystemResult systemResult)
        {
            // Sends the reader count, the three system angles, the reference leg and a true flag
            // to the generator. The returned list feeds the leg labels, one entry per label.
            return BSInstructionGenerator.CalculateCorrections(systemResult.IndividualCameraResults.Count,
                systemResult.OverallResult.SystemPan, systemResult.OverallResult.SystemTilt,
                systemResult.OverallResult.SystemConveyorRoll, systemLegs, true);
        }

        // Update the tooltips with the system pan, tilt, roll, resolution and tolerance status.
        void UpdateOverallResult()
        {
            // Posted rather than run directly because the SystemResult setter also runs on the
            // worker thread in UpdateSystemUIAsync.
            uiContext.Post(delegate
            {
                var labelSystemPanSuperToolTipInfo = systemPanSuperTooltip.GetSuperTooltip(labelSystemPan);
                // F3 rounds to three decimals, so 1.2346 shows "Current Value: 1.235". A missing
                // result or overall result gives "N/A".
                labelSystemPanSuperToolTipInfo.FooterText = "Current Value: " + (SystemResult?.OverallResult?.SystemPan.ToString("F3") ?? "N/A");

                var labelSystemTiltSuperToolTipInfo = systemTiltSuperTooltip.GetSuperTooltip(labelSystemTilt);
                labelSystemTiltSuperToolTipInfo.FooterText = "Current Value: " + (SystemResult?.OverallResult?.SystemTilt.ToString("F3") ?? "N/A");

                var labelSystemRollSuperToolTipInfo = systemRollSuperTooltip.GetSuperTooltip(labelConveyorRoll);
                labelSystemRollSuperToolTipInfo.FooterText = "Current Value: " + (SystemResult?.OverallResult?.SystemConveyorRoll.ToString("F3") ?? "N/A");

                var labelSystemDPISuperToolTipInfo = systemDPISuperTooltip.GetSuperTooltip(labelSystemDPI);
                labelSystemDPISuperToolTipInfo.FooterText = "Current Value: " + (SystemResult?.OverallResult?.SystemDPI.ToString("F3") ?? "N/A");

                // The same tooltip info as the DPI footer above, so this assignment overwrites
                // that footer with the value in the active unit.
                labelSystemDPISuperToolTipInfo.FooterText = "Current Value: " + (SystemResult?.OverallResult != null
                    ? (measurementSystem != MeasurementSystem.Metric
                        ? SystemResult?.OverallResult?.SystemDPI.ToString("F3")
                        : SystemResult?.OverallResult?.SystemDPMM.ToString("F3"))
                    : "N/A");
                // The range body is rebuilt on every update, and with no result it reads "Range:
                // No Data".
                labelSystemDPISuperToolTipInfo.BodyText = "Range: " + (SystemResult?.OverallResult != null
                    ? "min / max " + (measurementSystem != MeasurementSystem.Metric
                        ? string.Format("{0:F3} / {1:F3} DPI", SystemResult?.OverallResult?.MinSystemDPI, SystemResult?.OverallResult?.MaxSystemDPI)
                        : string.Format("{0:F3} / {1:F3} DPMM", SystemResult?.OverallResult?.MinSystemDPMM, SystemResult?.OverallResult?.MaxSystemDPMM))
                    : "No Data");

                var labelToleranceStatusSuperToolTipInfo = toleranceStatusSuperTooltip.GetSuperTooltip(labelToleranceStatus);
                // A missing result compares unequal to Pass, so the footer reads "False" both for
                // failures and for no data.
                labelToleranceStatusSuperToolTipInfo.FooterText = "Tolerance Status OK: " + (SystemResult?.OverallResult?.SystemToleranceStatus == BSToleranceStatus.Pass ? "True" : "False");

                // An OK status leaves the body empty; otherwise the body lists one description per
                // set flag.
                if (SystemResult?.OverallResult?.SystemToleranceStatus == BSToleranceStatus.Pass)
                {
                    labelToleranceStatusSuperToolTipInfo.BodyText = string.Empty;
                    return;
                }

                // The body starts over with a fixed prefix, so flags from an earlier update never
                // pile up.
                labelToleranceStatusSuperToolTipInfo.BodyText = "Tolerance Status: ";
                var overallResult = SystemResult?.OverallResult;
                if (overallResult == null)
                    return;

                // Each set flag adds its description on its own line, and a null flag list leaves
                // just the prefix.
                Extensions.GetFlags<BSToleranceStatus>(overallResult.SystemToleranceStatus)?.ToList().ForEach(flag =>
                {
                    // Skips the zero flag so a "none" value adds no empty line to the list.
                    if (flag == 0)
                        return;
                    labelToleranceStatusSuperToolTipInfo.BodyText = labelToleranceStatusSuperToolTipInfo.BodyText + Extensions.GetDescription(flag) + Environment.NewLine;
                });
            }, null);
        }

        /// <summary>
        /// Disposes components only on the disposing path, and the base call runs either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the child controls. The four leg labels are named "grptxt1" to
        /// "grptxt4", which UpdateToleranceCorrectionsDisplay looks up by name, so renaming them
        /// breaks that lookup. All six reader rows start hidden until a refresh shows ready
        /// devices. The flow panel lists Reader 4 before Reader 3, while resultViews keeps numeric
        /// order.
        /// </summary>
        void InitializeComponent()
        {
            lblLegCorrectionsTitle = new Label();
            lblLeg1Correction = new Label();
            lblLeg2Correction = new Label();
            lblLeg3Correction = new Label();
            lblLeg4Correction = new Label();
            btnExport = new Button();
            pbSystemRoll = new PictureBox();
            labelSystemDPMM = new Label();
            labelSystemLegs = new Label();
            comboSystemLegs = new ComboBox();
            tableLayoutPanel = new TableLayoutPanel();
            labelSystemPan = new Label();
            labelSystemTilt = new Label();
            labelConveyorRoll = new Label();
            labelSystemDPI = new Label();
            labelToleranceStatus = new Label();
            groupBoxSystemStatus = new GroupBox();
            lblCommunicationStatus = new Label();
            pbDownArrow = new PictureBox();
            pbUpArrow = new PictureBox();
            lblStatusMessage = new Label();
            lblResolutionAverageDPMM = new Label();
            flowLayoutPanel = new FlowLayoutPanel();
            rvOverallResult = new OverallAngleResultView();
            rvReader1 = new AngleResultView();
            rvReader2 = new AngleResultView();
            rvReader4 = new AngleResultView();
            rvReader3 = new AngleResultView();
            rvReader5 = new AngleResultView();
            rvReader6 = new AngleResultView();
            ((ISupportInitialize)pbSystemRoll).BeginInit();
            tableLayoutPanel.SuspendLayout();
            groupBoxSystemStatus.SuspendLayout();
            ((ISupportInitialize)pbDownArrow).BeginInit();
            ((ISupportInitialize)pbUpArrow).BeginInit();
            flowLayoutPanel.SuspendLayout();
            SuspendLayout();

            lblLegCorrectionsTitle.AutoSize = true;
            lblLegCorrectionsTitle.Font = new Font(Font.FontFamily, 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblLegCorrectionsTitle.Location = new Point(85, 361);
            lblLegCorrectionsTitle.Margin = new Padding(4, 0, 4, 0);
            lblLegCorrectionsTitle.Name = "lblLegCorrectionsTitle";
            lblLegCorrectionsTitle.Size = new Size(138, 17);
            lblLegCorrectionsTitle.TabIndex = 43;
            lblLegCorrectionsTitle.Text = "Leg Corrections";

            lblLeg1Correction.AutoSize = true;
            lblLeg1Correction.Location = new Point(85, 413);
            lblLeg1Correction.Margin = new Padding(4, 0, 4, 0);
            lblLeg1Correction.Name = "grptxt1";
            lblLeg1Correction.Size = new Size(28, 17);
            lblLeg1Correction.TabIndex = 44;
            lblLeg1Correction.Text = "-";

            lblLeg2Correction.AutoSize = true;
            lblLeg2Correction.Location = new Point(85, 430);
            lblLeg2Correction.Margin = new Padding(4, 0, 4, 0);
            lblLeg2Correction.Name = "grptxt2";
            lblLeg2Correction.Size = new Size(28, 17);
            lblLeg2Correction.TabIndex = 45;
            lblLeg2Correction.Text = "-";

            lblLeg3Correction.AutoSize = true;
            lblLeg3Correction.Location = new Point(85, 447);
            lblLeg3Correction.Margin = new Padding(4, 0, 4, 0);
            lblLeg3Correction.Name = "grptxt3";
            lblLeg3Correction.Size = new Size(28, 17);
            lblLeg3Correction.TabIndex = 46;
            lblLeg3Correction.Text = "-";

            lblLeg4Correction.AutoSize = true;
            lblLeg4Correction.Location = new Point(85, 464);
            lblLeg4Correction.Margin = new Padding(4, 0, 4, 0);
            lblLeg4Correction.Name = "grptxt4";
            lblLeg4Correction.Size = new Size(28, 17);
            lblLeg4Correction.TabIndex = 47;
            lblLeg4Correction.Text = "-";

            btnExport.Location = new Point(351, 245);
            btnExport.Margin = new Padding(3, 2, 3, 2);
            btnExport.Name = "btnExport";
            btnExport.Size = new Size(144, 31);
            btnExport.TabIndex = 50;
            btnExport.Text = "Export";
            btnExport.UseVisualStyleBackColor = true;
            btnExport.Click += new EventHandler(BtnExport_Click);

            pbSystemRoll.Image = Resources.nopan;
            pbSystemRoll.Location = new Point(88, 160);
            pbSystemRoll.Margin = new Padding(4);
            pbSystemRoll.Name = "pbSystemRoll";
            pbSystemRoll.Size = new Size(287, 136);
            pbSystemRoll.SizeMode = PictureBoxSizeMode.Zoom;
            pbSystemRoll.TabIndex = 51;
            pbSystemRoll.TabStop = false;

            labelSystemDPMM.AutoSize = true;
            labelSystemDPMM.Font = new Font(Font.FontFamily, 7.8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelSystemDPMM.Location = new Point(85, 39);
            labelSystemDPMM.Name = "labelSystemDPMM";
            labelSystemDPMM.Size = new Size(138, 17);
            labelSystemDPMM.TabIndex = 56;
            labelSystemDPMM.Text = "Actual Multi Reader DPMM";

            labelSystemLegs.AutoSize = true;
            labelSystemLegs.Location = new Point(85, 67);
            labelSystemLegs.Margin = new Padding(4, 0, 4, 0);
            labelSystemLegs.Name = "labelSystemLegs";
            labelSystemLegs.Size = new Size(62, 17);
            labelSystemLegs.TabIndex = 58;
            labelSystemLegs.Text = "System Legs";

            comboSystemLegs.DropDownStyle = ComboBoxStyle.DropDownList;
            comboSystemLegs.FormattingEnabled = true;
            comboSystemLegs.Location = new Point(266, 60);
            comboSystemLegs.Margin = new Padding(4);
            comboSystemLegs.Name = "comboSystemLegs";
            comboSystemLegs.Size = new Size(109, 24);
            comboSystemLegs.TabIndex = 59;
            comboSystemLegs.SelectedIndexChanged += new EventHandler(ComboSystemLegs_SelectedIndexChanged);

            tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            tableLayoutPanel.ColumnCount = 6;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 132F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 63F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 62F));
            tableLayoutPanel.Controls.Add(labelSystemPan, 1, 0);
            tableLayoutPanel.Controls.Add(labelSystemTilt, 2, 0);
            tableLayoutPanel.Controls.Add(labelConveyorRoll, 3, 0);
            tableLayoutPanel.Controls.Add(labelSystemDPI, 4, 0);
            tableLayoutPanel.Controls.Add(labelToleranceStatus, 5, 0);
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Size = new Size(452, 30);
            tableLayoutPanel.TabIndex = 60;

            labelSystemPan.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSystemPan.Location = new Point(103, 1);
            labelSystemPan.Margin = new Padding(2, 0, 2, 0);
            labelSystemPan.Name = "labelSystemPan";
            labelSystemPan.Size = new Size(43, 22);
            labelSystemPan.TabIndex = 0;
            labelSystemPan.Text = "Pan";
            labelSystemPan.TextAlign = ContentAlignment.MiddleCenter;

            labelSystemTilt.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSystemTilt.Location = new Point(151, 1);
            labelSystemTilt.Margin = new Padding(2, 0, 2, 0);
            labelSystemTilt.Name = "labelSystemTilt";
            labelSystemTilt.Size = new Size(43, 22);
            labelSystemTilt.TabIndex = 1;
            labelSystemTilt.Text = "Tilt";
            labelSystemTilt.TextAlign = ContentAlignment.MiddleCenter;

            labelConveyorRoll.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelConveyorRoll.Location = new Point(199, 1);
            labelConveyorRoll.Margin = new Padding(2, 0, 2, 0);
            labelConveyorRoll.Name = "labelConveyorRoll";
            labelConveyorRoll.Size = new Size(43, 22);
            labelConveyorRoll.TabIndex = 2;
            labelConveyorRoll.Text = "Roll";
            labelConveyorRoll.TextAlign = ContentAlignment.MiddleCenter;

            labelSystemDPI.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSystemDPI.Location = new Point(247, 1);
            labelSystemDPI.Margin = new Padding(2, 0, 2, 0);
            labelSystemDPI.Name = "labelSystemDPI";
            labelSystemDPI.Size = new Size(43, 22);
            labelSystemDPI.TabIndex = 3;
            labelSystemDPI.Text = "-";
            labelSystemDPI.TextAlign = ContentAlignment.MiddleCenter;

            labelToleranceStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelToleranceStatus.Location = new Point(295, 1);
            labelToleranceStatus.Margin = new Padding(2, 0, 2, 0);
            labelToleranceStatus.Name = "labelToleranceStatus";
            labelToleranceStatus.Size = new Size(43, 22);
            labelToleranceStatus.TabIndex = 4;
            labelToleranceStatus.Text = "Status";
            labelToleranceStatus.TextAlign = ContentAlignment.MiddleCenter;

            groupBoxSystemStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSystemStatus.Controls.Add(lblCommunicationStatus);
            groupBoxSystemStatus.Controls.Add(pbDownArrow);
            groupBoxSystemStatus.Controls.Add(pbUpArrow);
            groupBoxSystemStatus.Controls.Add(lblStatusMessage);
            groupBoxSystemStatus.Controls.Add(lblResolutionAverageDPMM);
            groupBoxSystemStatus.Controls.Add(pbSystemRoll);
            groupBoxSystemStatus.Controls.Add(lblLegCorrectionsTitle);
            groupBoxSystemStatus.Controls.Add(lblLeg1Correction);
            groupBoxSystemStatus.Controls.Add(comboSystemLegs);
            groupBoxSystemStatus.Controls.Add(labelSystemLegs);
            groupBoxSystemStatus.Controls.Add(lblLeg2Correction);
            groupBoxSystemStatus.Controls.Add(lblLeg3Correction);
            groupBoxSystemStatus.Controls.Add(lblLeg4Correction);
            groupBoxSystemStatus.Controls.Add(labelSystemDPMM);
            groupBoxSystemStatus.Location = new Point(9, 276);
            groupBoxSystemStatus.Name = "groupBoxSystemStatus";
            groupBoxSystemStatus.Size = new Size(486, 488);
            groupBoxSystemStatus.TabIndex = 61;
            groupBoxSystemStatus.TabStop = false;
            groupBoxSystemStatus.Text = "System Status";

            lblCommunicationStatus.AutoSize = true;
            lblCommunicationStatus.ForeColor = Color.Red;
            lblCommunicationStatus.Location = new Point(280, 361);
            lblCommunicationStatus.Name = "lblCommunicationStatus";
            lblCommunicationStatus.Size = new Size(196, 17);
            lblCommunicationStatus.TabIndex = 64;
            lblCommunicationStatus.Text = "Reader collection failed";
            lblCommunicationStatus.Visible = false;

            pbDownArrow.BackgroundImage = Resources.down_arrow;
            pbDownArrow.BackgroundImageLayout = ImageLayout.Stretch;
            pbDownArrow.Location = new Point(172, 308);
            pbDownArrow.Name = "pbDownArrow";
            pbDownArrow.Size = new Size(100, 50);
            pbDownArrow.TabIndex = 63;
            pbDownArrow.TabStop = false;
            pbDownArrow.Visible = false;

            pbUpArrow.BackgroundImage = Resources.up_arrow;
            pbUpArrow.BackgroundImageLayout = ImageLayout.Stretch;
            pbUpArrow.Location = new Point(172, 103);
            pbUpArrow.Name = "pbUpArrow";
            pbUpArrow.Size = new Size(100, 50);
            pbUpArrow.TabIndex = 62;
            pbUpArrow.TabStop = false;
            pbUpArrow.Visible = false;

            lblStatusMessage.AutoSize = true;
            lblStatusMessage.Location = new Point(317, 39);
            lblStatusMessage.Name = "lblStatusMessage";
            lblStatusMessage.Size = new Size(28, 17);
            lblStatusMessage.TabIndex = 61;
            lblStatusMessage.Text = "-";

            lblResolutionAverageDPMM.AutoSize = true;
            lblResolutionAverageDPMM.Location = new Point(85, 387);
            lblResolutionAverageDPMM.Name = "lblResolutionAverageDPMM";
            lblResolutionAverageDPMM.Size = new Size(28, 17);
            lblResolutionAverageDPMM.TabIndex = 60;
            lblResolutionAverageDPMM.Text = "-";

            flowLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            flowLayoutPanel.AutoScroll = true;
            flowLayoutPanel.Controls.Add(tableLayoutPanel);
            flowLayoutPanel.Controls.Add(rvOverallResult);
            flowLayoutPanel.Controls.Add(rvReader1);
            flowLayoutPanel.Controls.Add(rvReader2);
            flowLayoutPanel.Controls.Add(rvReader4);
            flowLayoutPanel.Controls.Add(rvReader3);
            flowLayoutPanel.Controls.Add(rvReader5);
            flowLayoutPanel.Controls.Add(rvReader6);
            flowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel.Location = new Point(9, 4);
            flowLayoutPanel.Name = "flowLayoutPanel";
            flowLayoutPanel.Size = new Size(486, 236);
            flowLayoutPanel.TabIndex = 62;
            flowLayoutPanel.WrapContents = false;

            rvOverallResult.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rvOverallResult.AutoSize = true;
            rvOverallResult.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rvOverallResult.BoldTitle = true;
            rvOverallResult.Location = new Point(0, 30);
            rvOverallResult.Margin = new Padding(0);
            rvOverallResult.MinimumSize = new Size(451, 30);
            rvOverallResult.Name = "rvOverallResult";
            rvOverallResult.Size = new Size(452, 30);
            rvOverallResult.TabIndex = 55;
            rvOverallResult.Title = "Overall";

            rvReader1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rvReader1.AutoSize = true;
            rvReader1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rvReader1.BoldTitle = true;
            rvReader1.Location = new Point(0, 60);
            rvReader1.Margin = new Padding(0);
            rvReader1.MinimumSize = new Size(451, 30);
            rvReader1.Name = "rvReader1";
            rvReader1.Size = new Size(452, 30);
            rvReader1.TabIndex = 0;
            rvReader1.Title = "Reader 1";
            rvReader1.Visible = false;

            rvReader2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rvReader2.AutoSize = true;
            rvReader2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rvReader2.BoldTitle = true;
            rvReader2.Location = new Point(0, 90);
            rvReader2.Margin = new Padding(0);
            rvReader2.MinimumSize = new Size(451, 30);
            rvReader2.Name = "rvReader2";
            rvReader2.Size = new Size(452, 30);
            rvReader2.TabIndex = 1;
            rvReader2.Title = "Reader 2";
            rvReader2.Visible = false;

            rvReader4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rvReader4.AutoSize = true;
            rvReader4.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rvReader4.BoldTitle = true;
            rvReader4.Location = new Point(0, 120);
            rvReader4.Margin = new Padding(0);
            rvReader4.MinimumSize = new Size(451, 30);
            rvReader4.Name = "rvReader4";
            rvReader4.Size = new Size(452, 30);
            rvReader4.TabIndex = 3;
            rvReader4.Title = "Reader 4";
            rvReader4.Visible = false;

            rvReader3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rvReader3.AutoSize = true;
            rvReader3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rvReader3.BoldTitle = true;
            rvReader3.Location = new Point(0, 150);
            rvReader3.Margin = new Padding(0);
            rvReader3.MinimumSize = new Size(451, 30);
            rvReader3.Name = "rvReader3";
            rvReader3.Size = new Size(452, 30);
            rvReader3.TabIndex = 2;
            rvReader3.Title = "Reader 3";
            rvReader3.Visible = false;

            rvReader5.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rvReader5.AutoSize = true;
            rvReader5.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rvReader5.BoldTitle = true;
            rvReader5.Location = new Point(0, 180);
            rvReader5.Margin = new Padding(0);
            rvReader5.MinimumSize = new Size(451, 30);
            rvReader5.Name = "rvReader5";
            rvReader5.Size = new Size(452, 30);
            rvReader5.TabIndex = 4;
            rvReader5.Title = "Reader 5";
            rvReader5.Visible = false;

            rvReader6.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            rvReader6.AutoSize = true;
            rvReader6.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rvReader6.BoldTitle = true;
            rvReader6.Location = new Point(0, 210);
            rvReader6.Margin = new Padding(0);
            rvReader6.MinimumSize = new Size(451, 30);
            rvReader6.Name = "rvReader6";
            rvReader6.Size = new Size(452, 30);
            rvReader6.TabIndex = 55;
            rvReader6.Title = "Reader 6";
            rvReader6.Visible = false;

            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(flowLayoutPanel);
            Controls.Add(groupBoxSystemStatus);
            Controls.Add(btnExport);
            Margin = new Padding(3, 2, 3, 2);
            Name = "SetupAnglesDisplay";
            Size = new Size(498, 776);
            ((ISupportInitialize)pbSystemRoll).EndInit();
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            groupBoxSystemStatus.ResumeLayout(false);
            groupBoxSystemStatus.PerformLayout();
            ((ISupportInitialize)pbDownArrow).EndInit();
            ((ISupportInitialize)pbUpArrow).EndInit();
            flowLayoutPanel.ResumeLayout(false);
            flowLayoutPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
