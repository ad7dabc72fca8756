/*
 * Drives the main window's reader jobs through the WindowJobsTests helpers: editing the device
 * list, acquiring and opening images, exposure and gain, per-reader advanced settings, input lines
 * and backups. Each test builds the window with readers from ReaderList, sets ui.Answer to handle
 * the dialogs an action opens, runs the action with ui.Do, and waits with ui.Until for the readers
 * and the texts or window names recorded in ui.Seen. Controls and handlers are private, so they
 * are reached by name through Get and Call, and ui.Read is used where control values are read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanSetupTool;
using BottomScanSetupTool.AdvancedDeviceSettings;
using Xunit;
using static BottomScanSetupTool.Properties.Resources;

namespace BottomScan.Tests
{
    /// <summary>The readers in the main window: devices (J4), images (J5), exposure and gain (J6), advanced settings (J12), backups (J13).</summary>
    [Collection("Readers")]
    public class ReaderJobsTests
    {
        /// <summary>
        /// Get and Call forward to the WindowJobsTests helpers that reach members of a window or
        /// control by name.
        /// </summary>
        static object Get(object o, string name) => WindowJobsTests.Get(o, name);
        static object Call(object o, string name, params object[] args) => WindowJobsTests.Call(o, name, args);
        /// <summary>
        /// Messages are compared with resource strings looked up by id, so the test does not repeat
        /// their text.
        /// </summary>
        static string S(int id) => ResourceStrings.StringLookup.GetString(id);

        [Fact]
        public void EditDevicesConnectsThePickedReadersDropsTheOneThatFailsAndNamesThoseWithoutCoreBoost()
        {
            // The window starts with no readers; the three readers are written afterwards for the
            // device dialog to find.
            using (var ui = WindowJobsTests.MainWindow(null))
            {
                ReaderList.Write(ReaderList.Grey(), ReaderList.Grey(), ReaderList.Grey());
                string list = Environment.GetEnvironmentVariable("STANDIN_READERS");
                ui.Readers = 3;
                // Reader2 is found, then gone from the network before it is connected.
                ui.Answer = f =>
                {
                    // The list is cut to its first two lines only once the device dialog is open,
                    // so the dialog lists Reader2 but connecting it fails.
                    if (f is EditDevicesDialog) File.WriteAllLines(list, File.ReadAllLines(list).Take(2));
                    // The serial-numbers text of the CoreBoost dialog is recorded so the assertion
                    // below can check which readers it names.
                    if (f is CoreBoostDialog) ui.Seen.Enqueue(((TextBox)Get(f, "serialNumbersTextBox")).Text);
                    return false;
                };
                ui.Do("OnEditDevicesClick");

                // The reader that failed is named, followed by its resource message.
                Assert.Contains("Reader2" + S(14826), ui.Seen);
                // Both connected readers are named in one text, joined by a resource string.
                Assert.Contains("Reader0" + S(15086) + "Reader1", ui.Seen);
                // Only the two connected readers get tabs, and thumbnails and device list entries
                // match them.
                Assert.Equal(new[] { "Reader0", "Reader1" }, ui.Read(() => ((TabControl)Get(ui.Main, "DevicePages")).TabPages.Cast<TabPage>().Select(p => p.Text).ToArray()));
                Assert.Equal(new[] { 2, 2 }, ui.Read(() => new[] { ui.Thumbnails.Count, ((ListView)Get(ui.Main, "DeviceList")).Items.Count }));
                // Every remaining document is connected and has the settings stored when it
                // connected.
                Assert.All(ui.Documents, d => Assert.True(d.Status == DeviceDocument.ConnectionStatus.CONNECTED && d.Camera.StoredSettings != null));
                Assert.Equal(BSConstants.AppState.ReadersConnected, ui.Main.ApplicationState);
            }
        }

        [Fact]
        public void AcquireShowsTheFirstReadersImageAndAnImageFileOpensIntoTheVirtualReaderWithItsTypedSdsResult()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // The checkerboard fills a full 2448 by 2048 image, the size of the readers' sensor.
            Boards.Checkerboard(2448, 2048, 8.24, 20, fill: true).Save(file);
            using (var ui = WindowJobsTests.MainWindow(null, ReaderList.Grey(level: 200), ReaderList.Grey(level: 60)))
            {
                // The readers' images are plain grey, so the red value of a thumbnail pixel equals
                // the reader's level.
                int Level(int i) => ui.Read(() => ((Bitmap)((PictureBox)ui.Thumbnails[i]).Image).GetPixel(8, 8).R);
                // Only the first reader acquires, so the second document must still have no image.
                ui.Do("AcquireFirstDocument");
                ui.Until(() => ui.Documents[0].HasImage);
                Assert.Equal(200, Level(0));
                Assert.False(ui.Documents[1].HasImage);

                // With PickVirtual set the device dialog also adds a virtual reader, which becomes
                // the third document.
                ui.PickVirtual = true;
                ui.Do("OnEditDevicesClick");
                var reader = ui.Documents[2];
                // From here each dialog is answered by opening the checkerboard file.
                ui.Answer = f => WindowJobsTests.Ui.Open(f, file);
                // The virtual reader's tab is selected before its open button is clicked.
                ui.Do(() => { ((TabControl)Get(ui.Main, "DevicePages")).SelectedIndex = 2; ((Button)Get(reader, "openImageButton")).PerformClick(); });
                ui.Until(() => reader.HasImage && Level(2) > 0);
                // Three slice positions, 2048, 1700 and 1352, give two slices, so two slice scores
                // are expected.
                ui.Do(() => ((TextBox)Get(reader, "SdsResultBox")).Text = "Slices 2048,1700,1352");
                ui.Do(() => Call(reader, "RunStitchingCalibration"));

                Assert.Equal(DeviceDocumentType.Virtual, reader.DeviceDocumentType);
                Assert.Equal(2, reader.StitcherCalibrationResult.SliceScores.Count());
            }
        }

        [Fact]
        public void ExposureAndGainReachEveryReaderAndAMismatchIsReported()
        {
            using (var ui = WindowJobsTests.MainWindow(null, ReaderList.Grey(), ReaderList.Grey()))
            {
                ui.PickVirtual = true;
                ui.Do("OnEditDevicesClick");
                // Only the real readers are checked, because the virtual reader answers fixed
                // values.
                var readers = ui.Documents.Where(d => d.DeviceDocumentType == DeviceDocumentType.Real).ToList();
                // The virtual reader answers exposure 50 and gain 2 to anything. Each mismatch message is closed
                // before the next change (Mono loses the close of one of two message boxes open at once).
                // The messages are shown on the window's own thread.
                bool offThread = false;
                // The flag stays true once any dialog appears while the window's thread is not the
                // current one.
                ui.Answer = f => { offThread |= ui.Main.InvokeRequired; return false; };
                ui.Do(() => ((NumericUpDown)Get(ui.Main, "ExposureUpDown")).Value = 30);
                // The wait also needs the mismatch message to have been seen and closed, leaving
                // only the main window open.
                ui.Until(() => readers.All(d => d.GetExposure() == 30) && ui.Seen.Contains(S(20556)) && Application.OpenForms.Count == 1);
                ui.Do(() => ((NumericUpDown)Get(ui.Main, "GainUpDown")).Value = 1.5m);
                ui.Until(() => readers.All(d => d.GetGain() == 1.5) && ui.Seen.Contains(S(20646)) && Application.OpenForms.Count == 1);
                Assert.False(offThread);

                // A belt so fast that fewer than 15 us fit (1000 / 6.76 px/mm / 12 m/s): the least exposure, 15, is taken.
                int told = ui.Read(() => ui.Seen.Count(s => s == S(20556)));
                ui.Answer = f => { if (f is ApplicationParametersDialog) ((TextBox)Get(f, "beltSpeedTextBox")).Text = "12"; return false; };
                ui.Do("EditInstallationParameters");
                // 1000 / 6.76 / 12 is about 12.3 us, below 15, so every reader gets exposure 15
                // and a new mismatch message is shown.
                ui.Until(() => readers.All(d => d.GetExposure() == 15) && ui.Seen.Count(s => s == S(20556)) > told && Application.OpenForms.Count == 1);
                // The exposure box's maximum follows the belt speed and drops to 15.
                Assert.Equal(15m, ui.Read(() => ((NumericUpDown)Get(ui.Main, "ExposureUpDown")).Maximum));
            }
        }

        [Fact]
        public void AdvancedSettingsOfEachReaderReachItAndAreSavedOnIt()
        {
            // The configuration file is named after the script file, so both names are unique per
            // run.
            string script = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"), config = script + ".cfg";
            File.WriteAllText(script, "<script>decode();</script>");
            File.WriteAllText(config, "{\"transY\":77}");
            using (var ui = WindowJobsTests.MainWindow(null, ReaderList.Grey(), ReaderList.Grey()))
            {
                var documents = ui.Documents;
                // Open counts how often the advanced settings window was seen, opens it with
                // BeginInvoke so this thread can keep waiting, then waits until it was seen once
                // more and is closed again.
                void Open()
                {
                    int seen = ui.Read(() => ui.Seen.Count(s => s == "AdvancedDeviceSettingsForm"));
                    ui.Main.BeginInvoke((Action)(() => Call(ui.Main, "OnAdvancedSettingsLinkClicked", null, null)));
                    ui.Until(() => ui.Seen.Count(s => s == "AdvancedDeviceSettingsForm") > seen && !WindowJobsTests.OpenForms().OfType<AdvancedDeviceSettingsForm>().Any());
                }
                // Fresh readers (TransY and overlap unset): the window closes, sending nothing, when nothing was changed.
                var fresh = documents.Select(d => d.Camera.StitchingParams).ToList();
                // Nothing is changed on the first opening, so the stitching parameters must stay
                // exactly as they were.
                Open();
                Assert.Equal(fresh, documents.Select(d => d.Camera.StitchingParams));
                ui.Answer = f =>
                {
                    // File dialogs get the script file; other windows are answered true only when
                    // they are a DialogForm.
                    if (WindowJobsTests.Ui.Open(f, script) || !(f is AdvancedDeviceSettingsForm)) return f.GetType().Name == "DialogForm";
                    // Each tab holds one reader's settings control as its first child.
                    var tabs = (TabControl)f.Controls[0];
                    foreach (TabPage page in tabs.TabPages)
                    {
                        tabs.SelectedTab = page;
                        var c = page.Controls[0];
                        bool first = page == tabs.TabPages[0];
                        ((CheckBox)Get(c, "checkBoxCustomStitcherTimeout")).Checked = first;
                        // Encoder resolution 0.25 and interval 1.2 read back from the reader as
                        // 250 and 1200.
                        foreach (var (box, text) in new[] { ("textBoxEncoderResolution", "0.25"), ("textBoxCameraInterval", "1.2"), ("textBoxTransY", "120"), ("textBoxDecoderImageOverlap", "30"), ("textBoxCustomTimeout", first ? "500" : "") })
                        {
                            ((TextBox)Get(c, box)).Text = text;
                            var e = new CancelEventArgs();
                            // Validating and then Validated are raised as when a box is left, and
                            // Validated only when validation was not cancelled.
                            Call(c, box + "_Validating", null, e);
                            if (!e.Cancel) Call(c, box + "_Validated", null, EventArgs.Empty);
                        }
                        // Skipping the first name on later tabs leaves processing diagnostics
                        // checked only for the first reader.
                        foreach (string box in new[] { "checkBoxProcessDiagnostics", "checkBoxStitcherDiagnostics", "checkBoxEnableUploadSlice" }.Skip(first ? 0 : 1))
                            ((CheckBox)Get(c, box)).Checked = true;
                        ((Button)Get(c, "buttonLoadScript")).PerformClick();
                    }
                    // The box being edited when the window closes is sent, as if it was left.
                    var transY = (TextBox)Get(tabs.TabPages[1].Controls[0], "textBoxTransY");
                    // The box is focused and marked modified, so closing the window must send 121
                    // for the second reader even though it was never left.
                    transY.Focus();
                    transY.Text = "121";
                    transY.Modified = true;
                    f.Close();
                    return true;
                };
                Open();

                Assert.All(documents, d =>
                {
                    Assert.Equal(new[] { 250, 1200.0 }, new[] { d.Camera.GetEncoderResolution(), d.Camera.GetCameraInterval() });
                    // TransY is 120 plus the document's index: 120 for the first reader and 121
                    // for the second.
                    foreach (string value in new[] { "transY\": " + (120 + documents.IndexOf(d)), "decoderImageOverlap\": 30", "stitcherDiagnostics\": true", "enableUploadSlice\": true" })
                        Assert.Contains(value, d.Camera.StitchingParams);
                    Assert.Equal("<script>decode();</script>", d.Camera.DecoderScript);
                });
                // The 500 ms timeout reaches only the first reader, whose custom timeout box was
                // checked.
                Assert.Contains("stitcherTimeoutMs\": 500.0", documents[0].Camera.StitchingParams);
                // Only the first reader's processing box was checked.
                Assert.Equal(new[] { true, false }, documents.Select(d => d.Camera.StitchingParams.Contains("processDiagnostics\": true")));
                Assert.Equal(new[] { true, false }, documents.Select(d => d.UseCustomStitcherTimeout));

                // The second reader loads a configuration file, then saves it and reboots.
                ui.Answer = f =>
                {
                    // File dialogs now get the configuration file.
                    if (WindowJobsTests.Ui.Open(f, config) || !(f is AdvancedDeviceSettingsForm)) return f.GetType().Name == "DialogForm";
                    var tabs = (TabControl)f.Controls[0];
                    // The second tab is the second reader, the one whose configuration is loaded,
                    // saved and rebooted.
                    tabs.SelectedIndex = 1;
                    var c = tabs.TabPages[1].Controls[0];
                    ((Button)Get(c, "buttonLoadConfiguration")).PerformClick();
                    ((Button)Get(c, "buttonSave")).PerformClick();
                    f.Close();
                    return true;
                };
                Open();
                // The reboot shows a waiting dialog; the wait ends when it was seen, has closed
                // and the second reader is connected again.
                ui.Until(() => ui.Seen.Contains("WaitingDialog") && !WindowJobsTests.OpenForms().OfType<WaitingDialog>().Any() && ui.Documents[1].IsConnected);
                Assert.Equal(77, documents[1].Camera.Parameters.TransY);
                // The stitching parameters are exactly the text of the loaded file.
                Assert.Equal("{\"transY\":77}", ui.Documents[1].Camera.StitchingParams);
            }
        }

        [Fact]
        public void InputLinesBackupsAndSaveBackupRebootTellTheirSuccessOrFailure()
        {
            using (var ui = WindowJobsTests.MainWindow(null, ReaderList.Grey(), ReaderList.Grey()))
            {
                var documents = ui.Documents;
                // The data folder is where the backup archives are written.
                string data = (string)Get(ui.Main, "DataFolderPath");
                ui.Do("OnToggleInputLinesClicked");
                // The success text is two resource strings joined by a new line.
                ui.Until(() => ui.Seen.Contains(INPUT_LINE_TOGGLE_SUCCESS + Environment.NewLine + INPUT_LINE_TOGGLE_INTEREACT));
                // The lines were cycled through their values.
                Assert.All(documents, d => Assert.Equal("10", ((Cognex.DataMan.SDK.DataManSystem)Get(d.Camera, "DataManSystem")).SendCommand("{GET(2011)}").PayLoad));

                // The start time is set a second early so archives written at once still count as
                // new, whatever the file time resolution.
                DateTime start = DateTime.Now.AddSeconds(-1);
                ui.Do("OnBackupAllClicked");
                Assert.Contains(S(15772), ui.Seen);
                // One new archive is written for each of the two readers.
                Assert.Equal(2, Directory.GetFiles(data, "Reader?_BACKUP.zip", SearchOption.AllDirectories).Count(p => File.GetLastWriteTime(p) > start));

                // Reader1 drops out: backups fail for it, the other reader reboots and comes back, Reader1 is named.
                ui.Do(() => documents[1].Camera.CleanupConnection());
                ui.Do("OnBackupAllClicked");
                Assert.Contains(S(15692), ui.Seen);
                // BackUpAll is called with both flags set, which here also reboots the connected
                // reader and shows a waiting dialog.
                ui.Do("BackUpAll", true, true);
                ui.Until(() => ui.Seen.Contains(S(15172) + Environment.NewLine + S(15262) + "Reader1" + Environment.NewLine + S(15270)));
                Assert.Contains(ui.Seen, s => s.EndsWith(Environment.NewLine + "Reader1"));
                Assert.Contains("WaitingDialog", ui.Seen);
                // The first reader is connected again after its reboot.
                Assert.True(ui.Documents[0].IsConnected);
            }
        }
    }
}
