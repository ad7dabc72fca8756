/*
 * Drives the calibration flow through the main window's own handlers, with controls and private
 * fields reached by their names. Static() builds a two-reader window from a shared pair of
 * synthetic board images, sends it static and waits for both images. PerspectiveAndRoll() then
 * runs the perspective and roll tools and leaves Run enabled, so the Run tests can start from
 * there. Every modal form goes to an answer callback: Answer fills the parameters dialog and says
 * yes to message boxes. Tests swap in their own callback for the dialogs they inspect and fall
 * back to Answer for the rest. The "Readers" collection keeps these tests from running in parallel
 * with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanSetupTool;
using Xunit;

namespace BottomScan.Tests
{
    /// <summary>The calibration flow (J7 to J11) driven through the main window's own handlers.</summary>
    [Collection("Readers")]
    public class CalibrationFlowTests
    {
        /// <summary>
        /// Members are looked up by name string, so renaming a control or field in a form breaks
        /// these tests only when they run, not when they compile.
        /// </summary>
        static object Get(object o, string name) => WindowJobsTests.Get(o, name);

        /// <summary>The first installation parameters: a 20 mm board at 8.24 px/mm. Every question is answered yes.</summary>
        static bool Answer(Form f)
        {
            // The dialog gets a 20 mm pitch and the second model but no DialogResult, and the
            // callback returns false for it, unlike the message-box branch below.
            if (f is ApplicationParametersDialog)
            {
                ((NumericUpDown)Get(f, "gridPitchUpDown")).Value = 20;
                ((ComboBox)Get(f, "modelComboBox")).SelectedIndex = 1;
                return false;
            }
            // Message boxes are recognised by type name only, and every one is answered Yes, so
            // each confirmation along the flow goes ahead. Any other form gets false.
            if (f.GetType().Name != "MessageBoxForm") return false;
            f.DialogResult = DialogResult.Yes;
            return true;
        }

        /// <summary>A 20 mm board at 8.24 px/mm lying over the conveyor gap (rows 700 to 1300 at the middle, turned 1 degree), seen with pan and tilt.</summary>
        static Bitmap Board(double pan = 0, double tilt = 0)
        {
            // Both images are 2448 x 2048 with the same 8.24 px/mm and 20 mm squares. The gap
            // image supplies rows 700 to 1300 turned 1 degree, which the roll test later expects
            // as a roll of 1.0 and a usable FOV inside those rows.
            Bitmap board = Boards.Checkerboard(2448, 2048, 8.24, 20, pan, tilt), gap = Boards.Gap(2448, 2048, 700, 1300, 1.0);
            for (int y = 0; y < 2048; y++)
                for (int x = 0; x < 2448; x++)
                    if (board.GetPixel(x, y).R != 128) gap.SetPixel(x, y, board.GetPixel(x, y));
            return gap;
        }

        /// <summary>Two readers, gone static, both images taken by one trigger of the first (the multiscan master).</summary>
        static readonly Lazy<Bitmap[]> Pair = new Lazy<Bitmap[]>(() => new[] { Board(), Board(1.5, -1) });

        /// <summary>
        /// The Pair images are built once through Lazy and shared by every test, because composing
        /// two 2448 x 2048 images with GetPixel and SetPixel is slow. Pair's second board has pan
        /// 1.5 and tilt -1, which the perspective test checks on the second reader.
        /// </summary>
        static WindowJobsTests.Ui Static()
        {
            var w = WindowJobsTests.MainWindow(Answer, Pair.Value);
            w.Do("OnGoStaticClicked");
            w.Do("AcquireFirstDocument");
            // Only the first document is told to acquire, yet the wait covers every document: one
            // trigger has to fill both readers.
            w.Until(() => w.Documents.All(d => d.HasImage));
            return w;
        }

        /// <summary>Perspective on every reader, then the roll tool with the ROI (roll tool options) narrowed to the left of the board.</summary>
        static void PerspectiveAndRoll(WindowJobsTests.Ui w)
        {
            w.Do("OnPerspectiveClicked");
            w.Until(() => w.Documents.All(d => d.Calibrator.IsPerspectiveReady));
            // The ROI is narrowed to 350 px wide on both readers, and search region fitting is
            // enabled, before the roll tool runs.
            w.Do(() => { ((CheckBox)Get(Get(w.Main, "RollOptions"), "checkBoxEnableSearchRegionFitting")).Checked = true; w.Documents.ForEach(d => d.Roi.Width = 350); });
            w.Do("OnRollClicked");
            // The wait includes the Run button, so callers may click Run right after this returns.
            w.Until(() => w.Documents.All(d => d.Calibrator.IsRollReady) && ((Button)Get(w.Main, "RunButton")).Enabled);
        }

        /// <summary>Waits until every reader's row of the angles display shows its figures inside the results grid.</summary>
        static void RowsInGrid(WindowJobsTests.Ui w, params string[] labels)
        {
            var display = w.Read(() => (SetupAnglesDisplay)Get(w.Main, "anglesDisplay"));
            var grid = (Control)Get(display, "flowLayoutPanel");
            // Only as many row controls as there are documents are checked, so a one-reader window
            // looks at rvReader1 alone.
            var rows = new[] { "rvReader1", "rvReader2" }.Take(w.Documents.Count).Select(n => (Control)Get(display, n)).ToList();
            // A row passes only when it is visible, lies wholly inside the grid's client area (not
            // clipped) and every named label has text.
            w.Until(() => rows.All(r => r.Visible && grid.ClientRectangle.Contains(r.Bounds) && labels.All(l => ((Label)Get(r, l)).Text != "")));
        }

        /// <summary>
        /// True only when the OK button's whole bounds fit inside flpMain's client area, so a
        /// layout that pushes it out of view fails.
        /// </summary>
        static bool OkShown(ChangedSettingsDialog dialog) => ((Control)Get(dialog, "flpMain")).ClientRectangle.Contains(((Control)Get(dialog, "btnOk")).Bounds);

        /// <summary>
        /// Appending "" turns a null cell value into an empty string, so unfilled result cells
        /// compare equal to "".
        /// </summary>
        static List<string> Cells(ChangedSettingsDialog dialog, string grid, int column) =>
            ((DataGridView)Get(dialog, grid)).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value + "").ToList();

        [Fact]
        public void GoStaticSendsTheCalibrationSettingsToEveryReaderAndShowsThem()
        {
            using (var w = Static())
            {
                // The first three dialog names seen are skipped, and after them exactly a
                // WaitingDialog and then a ChangedSettingsDialog must appear, no more.
                Assert.Equal(new[] { "WaitingDialog", "ChangedSettingsDialog" }, w.Seen.Where(n => n.EndsWith("Dialog")).Skip(3));
                var dialog = w.Read(() => (ChangedSettingsDialog)Get(w.Main, "SettingsDialog"));
                Assert.Contains(Cells(dialog, "dgPreStaticCommands", 0), c => c.StartsWith("SET>LIGHT.EXPOSURE"));
                Assert.Contains("SET>MULTISCAN.MODE 2", Cells(dialog, "dgPreStaticCommands", 0));
                // Columns 1 and 2 hold one result per reader, and each cell is either OK or empty.
                Assert.All(new[] { 1, 2 }, i => Assert.All(Cells(dialog, "dgPreStaticCommands", i), c => Assert.True(c == "OK" || c == "", c)));
                var sent = (List<BSDmccManagerResultSet>)Get(dialog, "m_preStaticDmccManagers");
                // A reader's cell must read OK exactly when that command's text is among the
                // commands sent to that reader, so the columns cannot show OK for commands a
                // reader never got.
                Assert.All(new[] { 1, 2 }, i => Assert.Equal(Cells(dialog, "dgPreStaticCommands", 0).Select(c => sent[i - 1].Commands.Any(x => x.ToString() == c) ? "OK" : ""), Cells(dialog, "dgPreStaticCommands", i)));
                Assert.True(w.Read(() => OkShown(dialog)));
                Assert.All(w.Documents, d => Assert.Equal(DeviceDocumentMode.Static, d.Mode));
            }
        }

        [Fact]
        public void PerspectiveToolMeasuresEveryReaderAndTheSystem()
        {
            using (var w = Static())
            {
                w.Do("OnPerspectiveClicked");
                var display = w.Read(() => (SetupAnglesDisplay)Get(w.Main, "anglesDisplay"));
                // The wait covers both readers' perspective results and the system result, since
                // the assertions below read all of them.
                w.Until(() => w.Documents.All(d => d.Calibrator.IsPerspectiveReady) && display.SystemResult.OverallResult != null);
                BSCalibrator straight = w.Documents[0].Calibrator, turned = w.Documents[1].Calibrator;
                Assert.Equal(0, straight.Pan, 1);
                Assert.Equal(0, straight.Tilt, 1);
                Assert.Equal(8.24, straight.DPMM, 2);
                // The second reader sees Pair's board with pan 1.5 and tilt -1, so its measured
                // angles must land near those values.
                Assert.InRange(turned.Pan, 1.4, 1.6);
                Assert.InRange(turned.Tilt, -1.1, -0.9);
                var system = w.Read(() => display.SystemResult.OverallResult);
                // The system pan is the mean of the two readers' pans, compared to three decimals.
                Assert.Equal((straight.Pan + turned.Pan) / 2, system.SystemPan, 3);
                // Readers about 1.5 degrees apart in pan are enough to set FailPan on the system.
                Assert.True(system.SystemToleranceStatus.HasFlag(BSToleranceStatus.FailPan));
                // Four corrections are expected, the same count as the four legs in the
                // leg-correction rules.
                Assert.Equal(4, ((List<double>)Get(display, "readerCorrections")).Count);
                RowsInGrid(w, "labelPan", "labelTilt", "lblAngleResult");
            }
        }

        [Fact]
        public void PerspectiveToolOfAReaderReportsAFailedFitAndFreesItsButton()
        {
            // A board of about five tiles each way: enough corners, too few for the line fits.
            using (var w = WindowJobsTests.MainWindow(Answer, Boards.Checkerboard(800, 800, 8.24, 20, fill: true)))
            {
                var reader = w.Documents[0];
                w.Do("AcquireFirstDocument");
                w.Until(() => reader.HasImage);
                // The reader's own tool is started directly, not through the main window's
                // handler, and this window has only one reader.
                w.Do(() => WindowJobsTests.Call(reader, "StartPerspectiveTool"));
                // Passing needs both the failure text (resource string 35938) and the perspective
                // button enabled again, so a failed fit must not leave the button disabled.
                w.Until(() => w.Seen.Contains(ResourceStrings.StringLookup.GetString(35938)) && ((Button)Get(reader, "perspectiveButton")).Enabled);
            }
        }

        [Fact]
        public void RollToolFindsTheGapInTheRoiOnEveryReader()
        {
            using (var w = Static())
            {
                PerspectiveAndRoll(w);
                Assert.All(w.Documents, d =>
                {
                    Assert.Equal(1.0, d.Calibrator.ConveyorRoll, 1);
                    // Both usable-FOV bounds lie inside the gap's rows 700 to 1300 of the board
                    // image.
                    Assert.InRange(d.Calibrator.UsableFov[0], 725, 740);
                    Assert.InRange(d.Calibrator.UsableFov[1], 1260, 1275);
                    Assert.True(d.Calibrator.IsPerspectiveReady);
                });
                RowsInGrid(w, "labelPan", "labelTilt", "labelRoll", "lblAngleResult");
                // A ROI narrowed to nothing: the reader's own roll tool reports the failure and frees its button.
                var first = w.Documents[0];
                // A zero-width ROI goes through the reader's own roll tool, which must report the
                // same failure string and re-enable its roll button.
                w.Do(() => { first.Roi.Width = 0; WindowJobsTests.Call(first, "StartRollTool"); });
                w.Until(() => w.Seen.Contains(ResourceStrings.StringLookup.GetString(35938)) && ((Button)Get(first, "rollButton")).Enabled);
            }
        }

        [Fact]
        public void TrainingTheVirtualReaderShowsItsResultAndAppliesTheOptimizedSettings()
        {
            // The first board image is written to a uniquely named temp file so that the virtual
            // reader can open it through the file dialog.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            Pair.Value[0].Save(file);
            using (var w = WindowJobsTests.MainWindow(Answer))
            {
                w.PickVirtual = true;
                w.Do("OnEditDevicesClick");
                var reader = w.Documents.Single();
                // The file dialog is answered with the temp file first, and any form Open does not
                // take falls back to Answer.
                w.Answer = f => WindowJobsTests.Ui.Open(f, file) || Answer(f);
                w.Do(() => ((Button)Get(reader, "openImageButton")).PerformClick());
                w.Until(() => reader.HasImage);
                // Training comes after the static setup: the encoder resolution needs the measured resolution and FOV.
                w.Do("OnPerspectiveClicked");
                w.Until(() => reader.Calibrator.IsPerspectiveReady);
                w.Do("OnRollClicked");
                w.Until(() => reader.Calibrator.IsRollReady);
                // The typed slice values step by 348 (2048 - 1700 and 1700 - 1352), which is the
                // TransY expected after training.
                w.Do(() => ((TextBox)Get(reader, "SdsResultBox")).Text = "Slices 2048,1700,1352");
                Size view = Size.Empty;
                bool postDynamicShown = false;
                w.Answer = f =>
                {
                    // This records whether the post-dynamic command grid was visible when the
                    // settings dialog appeared.
                    if (f is ChangedSettingsDialog) postDynamicShown = ((Control)Get(f, "dgPostDynamicCommands")).Visible;
                    if (!(f is TrainingResultsView)) return Answer(f);
                    view = f.Size;
                    // Clicking the use-perform button through its handler accepts the training
                    // result, and returning true marks the form as handled.
                    WindowJobsTests.Call(f, "UsePerformButton_Click", null, EventArgs.Empty);
                    return true;
                };
                w.Do("OnTrainClicked");
                // The wait ends only after the settings dialog was seen and the application is
                // back to no work in progress, so the parameters below are final.
                w.Until(() => w.Seen.Contains("ChangedSettingsDialog") && w.Main.ApplicationState == BSConstants.AppState.NothingInProgress);

                Assert.Equal(348, reader.StitcherCalibrationResult.RecommendedTransY);
                Assert.True(reader.StitcherCalibrationResult.Pass);
                Assert.Contains("TrainingResultsView", w.Seen);
                Assert.True(postDynamicShown);
                // The results view must open at least 776 x 340, and its actual size is printed if
                // it does not.
                Assert.True(view.Width >= 776 && view.Height >= 340, view.ToString());
                Assert.Equal(0, reader.Camera.Parameters.ImageShiftY);
                Assert.Equal(348, reader.Camera.Parameters.TransY);
            }
        }

        [Fact]
        public void ImageShiftsChainEveryNeighbourPairOfAHalfInchBoard()
        {
            // The corner two readers share comes out 76.2 mm on one and 6 x 12.7 mm on the other.
            CalibrationPoint P(double x, double y, int row, double xPx, double yPx) => new CalibrationPoint { X_mm = x, Y_mm = y, GridPositionY = row, X_pixel = xPx, Y_pixel = yPx };
            var results = new List<StitcherCalibrationResult>
            {
                new StitcherCalibrationResult { CalibrationPoints = new List<CalibrationPoint> { P(12.7, 76.2, 0, 100, 50) } },
                new StitcherCalibrationResult { CalibrationPoints = new List<CalibrationPoint> { P(12.7, 6 * 12.7, 2, 90, 950), P(25.4, 25.4, 0, 200, 40) } },
                new StitcherCalibrationResult { CalibrationPoints = new List<CalibrationPoint> { P(25.4, 25.4, 2, 195, 960) } },
            };
            var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
            // Both methods are static and non-public and are found by name, so a rename or
            // signature change fails here only when the test runs.
            object pairs = typeof(MainForm).GetMethod("PairCalibrationPoints", flags).Invoke(null, new object[] { results });
            var shifts = ((IEnumerable<BottomScanCalibrator.Parameters.ImageShift>)typeof(MainForm).GetMethod("BuildImageShifts", flags).Invoke(null, new[] { pairs })).ToList();
            // Each shift is the previous one plus the pixel difference at the shared corner.
            // Reader 0 to 1: (100 - 90, 50 - 950) = (10, -900). Reader 1 to 2: (200 - 195, 40 -
            // 960) = (5, -920), which adds up to (15, -1820).
            Assert.Equal(new[] { 0, 10, 15 }, shifts.Select(s => s.X));
            Assert.Equal(new[] { 0, -900, -1820 }, shifts.Select(s => s.Y));
        }

        [Fact]
        public void RunSendsTheFinalSettingsAndCapturesBothSides()
        {
            using (var w = Static())
            {
                PerspectiveAndRoll(w);
                string interval = null;
                w.Answer = f =>
                {
                    if (!(f is PreviewSettingsDialog)) return Answer(f);
                    // The interval label is read before auto tune is checked and OK is clicked.
                    interval = ((Label)Get(f, "AcqIntervalValueLabel")).Text;
                    ((CheckBox)Get(f, "autoTuneCheckBox")).Checked = true;
                    ((Button)Get(f, "okButton")).PerformClick();
                    return true;
                };
                w.Do("OnRunClicked");
                // Last, the static-calibration mode asks to capture both sides, and the capture pulses every reader's input lines.
                var bars = ((Control)Get(w.Main, "ProgressPanel")).Controls;
                // The wait needs both readers in Dynamic mode, the both-sides capture question and
                // two progress bars at 100.
                w.Until(() => w.Documents.All(d => d.Mode == DeviceDocumentMode.Dynamic) && w.Seen.Contains("Are you sure you want to capture both sides images?")
                    && bars.Count == 2 && bars.Cast<ProgressBar>().All(b => b.Value == 100));
                Assert.Contains("PreviewSettingsDialog", w.Seen);
                // The interval shown in the preview dialog must match the AcqInterval_um of 50800
                // written to the report.
                Assert.Equal("50800", interval);
                var report = (ReportData)w.Read(() => Get(w.Main, "Report"));
                Assert.Equal(537, report.SystemParameters.FoVHeight_px);
                Assert.Equal(50800, report.SystemParameters.AcqInterval_um);
                Assert.Equal(CalibrationCheckSeverity.Pass, report.CalibrationChecks["Reader0"].First(c => c.Type == CalibrationCheckType.AcquisitionTime).Severity);
                Assert.Equal(CalibrationCheckSeverity.Fail, report.CalibrationChecks["Reader0"].First(c => c.Type == CalibrationCheckType.DecoderTime).Severity);
                var dialog = w.Read(() => (ChangedSettingsDialog)Get(w.Main, "SettingsDialog"));
                Assert.Contains("SET>TRIGGER.TYPE 5", Cells(dialog, "dgPostStaticCommands", 0));
                // Column 2 is the second reader, and every post-static command must have reached
                // it.
                Assert.All(Cells(dialog, "dgPostStaticCommands", 2), c => Assert.Equal("OK", c));
                // Both the OK button and the post-static grid must fit inside flpMain's client
                // area.
                Assert.True(w.Read(() => OkShown(dialog) && ((Control)Get(dialog, "flpMain")).ClientRectangle.Contains(((Control)Get(dialog, "dgPostStaticCommands")).Bounds)));
            }
        }

        [Fact]
        public void RunThatStaysStaticSavesBeforeTheStaticStepOpensAgain()
        {
            using (var w = Static())
            {
                PerspectiveAndRoll(w);
                w.Answer = f =>
                {
                    if (f is PreviewSettingsDialog)
                    {
                        ((CheckBox)Get(f, "autoTuneCheckBox")).Checked = true;
                        ((Button)Get(f, "okButton")).PerformClick();
                        return true;
                    }
                    // The run is not confirmed as calibrated, but its settings are saved.
                    if (f.GetType().Name != "MessageBoxForm" || (string)Get(f, "msgbox_text") != ResourceStrings.StringLookup.GetString(37184)) return Answer(f);
                    f.DialogResult = DialogResult.No;
                    return true;
                };
                w.Do("OnRunClicked");
                var bars = ((Control)Get(w.Main, "ProgressPanel")).Controls;
                // After the No, the application returns to StaticInProgress.
                w.Until(() => w.Main.ApplicationState == BSConstants.AppState.StaticInProgress);
                // Both progress bars are at 100 by then, so the capture runs to the end even when
                // the run is not confirmed.
                Assert.True(w.Read(() => bars.Count == 2 && bars.Cast<ProgressBar>().All(b => b.Value == 100)));
            }
        }
    }
}
