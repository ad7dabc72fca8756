/*
 * Tests that drive the setup tool's windows through reflection: they call private handlers by name
 * and read private fields, each window running on a UI thread of its own. Ui starts that thread
 * and polls the open forms with a timer. Each new dialog goes once to the test's Answer, or to a
 * default response, and what was seen is recorded in Seen for the asserts. Tests marshal work onto
 * the window with Do and Read, poll with Until, and end the message loop with Dispose. MainWindow
 * writes the reader list before the main form opens and waits until the startup dialogs are
 * answered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanSetupTool;
using ExceptionReporting;
using StringEncryption;
using Xunit;

namespace BottomScan.Tests
{
    /// <summary>Installation parameters (J2), report info (J3), the report (J14), errors (J15) and the help toggle (J17).</summary>
    [Collection("Readers")]
    public class WindowJobsTests
    {
        /// <summary>
        /// Covers every member kind, so private, static and public members are found by the same
        /// lookup.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        internal static object Get(object o, string name, Type type = null)
        {
            // A private field of a base class is not found through the derived type, so callers
            // pass the declaring type, as Open does for FileDialog.
            var field = (type ?? o.GetType()).GetField(name, All);
            // With no field of that name, the property is used; if neither exists, GetProperty
            // returns null and the call throws.
            return field != null ? field.GetValue(o) : (type ?? o.GetType()).GetProperty(name, All).GetValue(o);
        }
        /// <summary>
        /// The lookup is by name only, so an overloaded method name makes GetMethod throw rather
        /// than choose one.
        /// </summary>
        internal static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, All).Invoke(o, args);
        /// <summary>
        /// Handlers get a null sender and EventArgs.Empty, the same pair Do passes by default.
        /// </summary>
        static void Click(object o, string handler) => Call(o, handler, null, EventArgs.Empty);
        static TextBox Box(object o, string name) => (TextBox)Get(o, name);

        /// <summary>The open windows of every thread, read under the lock that Mono takes to add or remove one.</summary>
        internal static Form[] OpenForms() { lock (Application.OpenForms) return Application.OpenForms.Cast<Form>().ToArray(); }

        /// <summary>
        /// Gives the calling thread a WindowsFormsSynchronizationContext whose posts reach it: Mono sends every such
        /// context's posts to one control, made on the first UI thread of the process, so a later UI thread takes it over.
        /// </summary>
        internal static void TakeOverUiPosts()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // The control is created on this thread and its handle forced, so that invoking
            // through it runs here once it replaces the static invoke_control.
            var target = new Control();
            target.CreateControl();
            typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, target);
        }

        /// <summary>
        /// A window on a UI thread of its own. Every other window that opens is noted (a message box by its text) and
        /// handed once to Answer, outside the timer's tick (Mono's timer does not tick while its handler runs). One it
        /// leaves is answered as a user on the way in would: parameters confirmed, report info filled, the listed
        /// readers picked; others are closed, but the splash and the waits close themselves.
        /// </summary>
        internal sealed class Ui : IDisposable
        {
            /// <summary>
            /// Concurrent because Handle adds to it on the UI thread while the test thread reads
            /// it.
            /// </summary>
            public readonly ConcurrentQueue<string> Seen = new ConcurrentQueue<string>();
            /// <summary>
            /// Returns true when it has dealt with the form, and then the default response is
            /// skipped; tests may replace it mid-run.
            /// </summary>
            public Func<Form, bool> Answer;
            public Form Window;
            public MainForm Main => (MainForm)Window;
            /// <summary>
            /// Only touched by timer ticks and BeginInvoke callbacks on the UI thread, so a plain
            /// set is enough.
            /// </summary>
            readonly HashSet<Form> handled = new HashSet<Form>();
            readonly Thread thread;
            /// <summary>
            /// Handle leaves the device dialog until its list has more items than this.
            /// </summary>
            public int Readers;
            /// <summary>
            /// Decides whether the first item of the device list is checked.
            /// </summary>
            public bool PickVirtual;

            public Ui(Func<Form> open, Func<Form, bool> answer = null, int readers = 0)
            {
                // A null answer never handles anything, so every dialog gets the default response.
                Answer = answer ?? (f => false);
                Readers = readers;
                // Set once the window's handle exists; the constructor waits on it for at most 60
                // seconds.
                var ready = new ManualResetEvent(false);
                thread = new Thread(() =>
                {
                    TakeOverUiPosts();
                    // This timer ticks on this thread's message loop, so the tick and the Handle
                    // calls it queues never run together.
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    // A dialog is handled once it shows (a close before that is lost), and again when shown again.
                    timer.Tick += (s, e) => { var open = OpenForms(); handled.RemoveWhere(f => !open.Contains(f)); foreach (Form f in open) if (f != Window && f.IsHandleCreated && f.Visible && handled.Add(f)) f.BeginInvoke((Action)(() => { if (!Handle(f)) handled.Remove(f); })); };
                    timer.Start();
                    // The window is made inside the thread so that its handle, and all invokes on
                    // it, belong to this thread.
                    Window = open();
                    Window.HandleCreated += (s, e) => ready.Set();
                    Application.Run(Window);
                });
                // Windows Forms dialogs need a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                // A background thread cannot keep the test process alive if the window hangs.
                thread.IsBackground = true;
                thread.Start();
                Assert.True(ready.WaitOne(60000));
            }

            /// <summary>
            /// True means the form is finished with; false means it should be retried on a later
            /// tick.
            /// </summary>
            bool Handle(Form f)
            {
                // A window that a modal one has disabled is left until a user could reach it: Mono loses a close given to it.
                if (!f.Enabled) return false;
                var list = f is EditDevicesDialog ? (CheckedListBox)Get(f, "readerList") : null;
                // For other dialogs list is null and the lifted comparison is false. With Readers
                // 2, the device dialog waits until it lists 3 items.
                if (list?.Items.Count <= Readers) return false;
                // Recorded before Answer runs, so a test can assert on every dialog, even one its
                // answer handles.
                Seen.Enqueue(f.GetType().Name == "MessageBoxForm" ? (string)Get(f, "msgbox_text") : f.GetType().Name);
                // Splash and wait dialogs count as handled without action because they close
                // themselves.
                if (Answer(f) || f is SplashScreen || f is WaitingDialog) return true;
                if (f is ApplicationParametersDialog) Click(f, "buttonOK_Click");
                else if (f is EditReportInfoDlg)
                {
                    // The test asserts on these same values later.
                    foreach (var (box, text) in new[] { ("siteNameTextBox", "Plant A"), ("siteLocationTextBox", "Hall 3"), ("lineNameTextBox", "L-01/x"), ("lineLocationTextBox", "East"), ("usernameTextBox", "tester") })
                        Box(f, box).Text = text;
                    Click(f, "OkButton_Click");
                }
                else if (list != null)
                {
                    // Every item after the first is checked. With 3 items and PickVirtual false,
                    // items 1 and 2 are checked and item 0 is not.
                    for (int i = 0; i < list.Items.Count; i++) list.SetItemChecked(i, i > 0 || PickVirtual);
                    // Setting DialogResult on a modal dialog closes it with that result.
                    f.DialogResult = DialogResult.OK;
                }
                else f.Close();
                return true;
            }

            /// <summary>
            /// Routed through Read with a dummy result, so exceptions and timeouts reach the test
            /// the same way.
            /// </summary>
            public void Do(Action action) => Read(() => { action(); return 0; });
            /// <summary>
            /// With no arguments, the handler gets the usual (sender, EventArgs) pair as null and
            /// EventArgs.Empty.
            /// </summary>
            public void Do(string handler, params object[] args) => Do(() => Call(Window, handler, args.Length > 0 ? args : new object[] { null, EventArgs.Empty }));
            /// <summary>Like Invoke, but a window that does not answer fails the test instead of holding up the run.</summary>
            public T Read<T>(Func<T> read)
            {
                // Already on the window's thread, so the call runs directly instead of waiting on
                // itself.
                if (!Window.InvokeRequired) return read();
                T result = default;
                Exception error = null;
                // The exception is caught on the UI thread and kept, to be rethrown on the
                // caller's thread.
                var call = Window.BeginInvoke((Action)(() => { try { result = read(); } catch (Exception e) { error = e; } }));
                if (!call.AsyncWaitHandle.WaitOne(120000)) throw new TimeoutException("the window did not answer");
                // Capture keeps the stack trace from where the window thread threw.
                if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
                return result;
            }
            /// <summary>
            /// The list is fetched on the UI thread, but the list object itself is returned to the
            /// caller.
            /// </summary>
            public List<DeviceDocument> Documents => Read(() => (List<DeviceDocument>)Get(Main, "Documents"));
            /// <summary>
            /// Polls every 200 ms for up to 60 seconds. The failure message lists every dialog seen
            /// and the titles of the forms still open.
            /// </summary>
            public void Until(Func<bool> done) { for (var end = DateTime.Now.AddSeconds(60); !Read(done); Thread.Sleep(200)) Assert.True(DateTime.Now < end, "timed out: " + Read(() => string.Join("|", Seen) + ", open: " + string.Join("|", OpenForms().Select(f => f.Text)))); }
            public Control.ControlCollection Thumbnails => ((Control)Get(Main, "thumbnailPanel")).Controls;

            /// <summary>Answers a file dialog with the file.</summary>
            public static bool Open(Form f, string file)
            {
                // A file dialog shows up as a form named DialogForm whose owner field holds the
                // FileDialog; any other form is left to the next check.
                if (!(f.GetType().Name == "DialogForm" && Get(f, "owner") is FileDialog d)) return false;
                ((ComboBox)Get(d, "fileNameComboBox", typeof(FileDialog))).Text = file;
                ((Button)Get(d, "openSaveButton", typeof(FileDialog))).PerformClick();
                return true;
            }

            /// <summary>
            /// True if the window's thread ended within the given number of seconds.
            /// </summary>
            public bool Ended(int seconds) => thread.Join(seconds * 1000);
            /// <summary>
            /// The window is disposed and its loop ended on its own thread, and the caller then
            /// waits up to 20 seconds.
            /// </summary>
            public void Dispose() { if (thread.IsAlive) Window.BeginInvoke((Action)(() => { Window.Dispose(); Application.ExitThread(); })); thread.Join(20000); }
        }

        /// <summary>The main window once its first parameters and report info are in, with readers on these images picked.</summary>
        internal static Ui MainWindow(Func<Form, bool> answer, params Bitmap[] images)
        {
            // The readers must be listed before the main form opens and looks for them.
            ReaderList.Write(images);
            // Passing the image count makes Handle wait until the device dialog lists every
            // reader.
            var ui = new Ui(() => new MainForm(), answer, images.Length);
            // Startup is over once report info was answered and only the main window is still
            // open.
            ui.Until(() => ui.Seen.Contains("EditReportInfoDlg") && Application.OpenForms.Count == 1);
            // Opens the device dialog, which the default response fills in by checking the
            // readers.
            if (images.Length > 0) ui.Do("OnEditDevicesClick");
            return ui;
        }

        [Fact]
        public void InstallationParametersAreCheckedConvertedSavedLoadedAndReachReadersCalibratorsAndLimits()
        {
            // A fresh name per run, so saved parameters from earlier runs are never loaded.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"), error = null, imperial = null, loaded = null;
            using (var ui = MainWindow(null, ReaderList.Grey(), ReaderList.Grey()))
            {
                // Replaced only after MainWindow returns, so the startup dialogs got the default
                // responses.
                ui.Answer = f =>
                {
                    if (Ui.Open(f, file)) return true;
                    if (!(f is ApplicationParametersDialog)) return false;
                    var belt = Box(f, "beltSpeedTextBox");
                    // An unparsable speed makes OK refuse, leaving DialogResult None and setting
                    // the error text asserted below.
                    belt.Text = "abc";
                    Click(f, "buttonOK_Click");
                    error = f.DialogResult + ((ErrorProvider)Get(f, "errorProvider")).GetError(belt);
                    belt.Text = "1";
                    ((RadioButton)Get(f, "imperialRadioButton")).Checked = true;
                    imperial = belt.Text + " " + ((Label)Get(f, "beltSpeedUnitLabel")).Text;
                    // The saved file still holds metric 1.0, as the file check below shows, and
                    // loading shows it again as 196.85, overwriting the 5.
                    Click(f, "SaveParametersToFile");
                    belt.Text = "5";
                    Click(f, "LoadParametersFromFile");
                    loaded = belt.Text;
                    Click(f, "buttonOK_Click");
                    return true;
                };
                ui.Do("EditInstallationParameters");

                Assert.Equal("NonePlease enter a valid number.", error);
                Assert.Contains("There was an error in one or more of your parameters, please make sure that your values are valid.", ui.Seen);
                Assert.Contains("Successfully saved parameters to file.", ui.Seen);
                Assert.Equal(new[] { "196.85 ft/min", "196.85" }, new[] { imperial, loaded });
                Assert.Contains("\"BeltSpeed_mps\":1.0", File.ReadAllText(file));
                Assert.All(ui.Documents, d => Assert.Equal(1.0, d.InstallationParameters.BeltSpeed_mps));
                // 6.76 px/mm times 25.4 gives 171.704 DPI, compared to six decimal places.
                Assert.All(ui.Documents, d => Assert.Equal(6.76 * 25.4, d.Calibrator.TargetDPI, 6));
                // 1000 / 6.76 px/mm / 1 m/s gives at most 148 us; the gain stays at 2.
                Assert.Equal(new[] { 148m, 2m }, ui.Read(() => new[] { ((NumericUpDown)Get(ui.Main, "ExposureUpDown")).Maximum, ((NumericUpDown)Get(ui.Main, "GainUpDown")).Value }));
            }
        }

        [Fact]
        public void ReportInfoNeedsItsFieldsAndIsKeptForTheNextEdit()
        {
            string error = null, kept = null;
            using (var ui = MainWindow(f =>
            {
                // Only the first showing, at startup, is tried empty; returning false lets the
                // default response then fill the fields and confirm them.
                if (f is EditReportInfoDlg && error == null)
                {
                    Click(f, "OkButton_Click");
                    // A refused OK leaves DialogResult at Cancel, with the required message on the
                    // empty field.
                    error = f.DialogResult + ((ErrorProvider)Get(f, "errorProvider")).GetError(Box(f, "lineLocationTextBox"));
                }
                return false;
            }))
            {
                ui.Answer = f =>
                {
                    if (!(f is EditReportInfoDlg)) return false;
                    // Reads what the startup answer entered, to show the values are kept for the
                    // second edit.
                    kept = Box(f, "siteNameTextBox").Text + Box(f, "usernameTextBox").Text;
                    Box(f, "commentsTextBox").Text = "second visit";
                    Click(f, "OkButton_Click");
                    return true;
                };
                ui.Do("OnEditReportInfoClicked");

                Assert.Equal("Cancel" + BottomScanSetupTool.Properties.Resources.Report_Required, error);
                Assert.Contains(BottomScanSetupTool.Properties.Resources.Report_EnterError, ui.Seen);
                Assert.Equal("Plant Atester", kept);
                var report = (ReportData)Get(ui.Main, "Report");
                Assert.Equal(new[] { "Plant A", "Hall 3", "L-01/x", "East", "tester", "second visit" }, new[] { report.SiteName, report.SiteLoc, report.LineName, report.LineLoc, report.Username, report.Comments });
                Assert.True(report.UserDataValid && ui.Read(() => ((Button)Get(ui.Main, "ReportInfoButton")).Enabled));
            }
        }

        [Fact]
        public void TheReportImageIsKeptAndClosingTheWindowWritesTheReportAndEndsTheProgram()
        {
            using (var ui = MainWindow(null, Boards.Checkerboard(1280, 1024, 6.76, 10)))
            {
                var report = (ReportData)Get(ui.Main, "Report");
                // Images for this report go into a folder named after its timestamp.
                string images = Path.Combine(report.FolderPath, report.Timestamp);
                ui.Do("AcquireFirstDocument");
                ui.Until(() => ui.Documents[0].HasImage);
                ui.Do("OnPerspectiveClicked");
                // The perspective step saves exactly one image into that folder.
                ui.Until(() => Directory.Exists(images) && Directory.GetFiles(images).Length == 1);

                // A line name with either path separator still names a report inside the report's folder.
                ui.Do(() => report.LineName = @"L-01/x\y");
                // Exit is clicked while the state says a dynamic run is in progress; the assert
                // below expects the window's thread to end anyway.
                ui.Do(() => { ui.Main.ApplicationState = BSConstants.AppState.DynamicInProgress; ((Button)Get(ui.Main, "ExitButton")).PerformClick(); });

                Assert.True(ui.Ended(20));
                // Read directly, since the window's thread has already ended.
                string html = File.ReadAllText((string)Get(ui.Main, "ReportFilePath"));
                Assert.Equal(Path.Combine(DirectoryMgr.ReportRootDir, report.Timestamp), Path.GetDirectoryName((string)Get(ui.Main, "ReportFilePath")));
                Assert.Contains("<tr><th>SiteName</th><td>Plant A</td></tr>", html);
                // The HTML keeps the line name as entered, backslash and all.
                Assert.Contains("<th>LineName</th><td>L-01/x\\y</td>", html);
            }
        }

        [Fact]
        public void ErrorsAreLoggedEncryptedAndShownAndThePtpDialogRebootsItsReaders()
        {
            // The returned reader infos are used below to build documents.
            var infos = ReaderList.Write(ReaderList.Grey(), ReaderList.Grey());
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Cognex", "BottomScanSetupTool", "ErrorLog"), listed = null;
            Directory.CreateDirectory(dir);
            // Files already there are excluded, so New returns only logs written during this test.
            var before = Directory.GetFiles(dir);
            string[] New() => Directory.GetFiles(dir).Except(before).ToArray();
            int dropped = 0;
            // A plain form is enough here, since no main window state is needed.
            using (var ui = new Ui(() => new Form(), f =>
            {
                if (!(f is PTPErrorDialog)) return false;
                listed = Box(f, "messageTextBox").Text;
                Click(f, "RebootButton_Click");
                return true;
            }))
            {
                string trace = Environment.StackTrace;
                // The save button writes the given text to an encrypted log file.
                ui.Do(() => Click(new ErrorDialog("Configuration Error", trace, BSConstants.ErrorSeverity.Critical), "btnSaveErrorLog_Click"));
                Assert.Contains(New(), p => p.Contains("BottomScanSetupTool_Error") && StringCipher.DecryptString(File.ReadAllText(p)) == trace);

                // Documents are made on the UI thread, where their controls belong.
                var documents = ui.Read(() => infos.Select(i => new DeviceDocument(i, Path.GetTempPath(), "BottomScan")).ToList());
                // Interlocked, since the disconnect event may be raised off the test thread.
                documents.ForEach(d => d.ReaderDisconnected += (s, e) => Interlocked.Increment(ref dropped));
                // A PTP timeout result opens the PTP error dialog, which the answer above reads
                // and then reboots from.
                ui.Do(() => new WaitingDialog("PTP").ShowResultAndClose(StaticSetupStatus.PTPTimeout, documents));
                // Done when both readers have dropped once and are connected again.
                ui.Until(() => dropped == 2 && documents.All(d => d.IsConnected));
                Assert.EndsWith(Environment.NewLine + "Reader0, Reader1", listed);
                ui.Do(() => documents.ForEach(d => d.Cleanup()));

                // An unhandled error is logged, told, and ends the program.
                ui.Do(() => ExceptionHandler.OnThreadException(null, new ThreadExceptionEventArgs(new InvalidOperationException("J15 failure"))));
                Assert.True(ui.Ended(20));
                string log = New().Single(p => ui.Seen.Any(s => s.StartsWith("An error has occurred") && s.Contains(p)));
                // Each line of the log is encrypted separately, so each is decrypted on its own.
                Assert.Contains(File.ReadAllLines(log).Select(StringCipher.DecryptString), t => t.StartsWith("Product: BottomScanSetupTool") && t.Contains("System.InvalidOperationException: J15 failure"));
            }
        }

        [Fact]
        public void CtrlAltGTogglesTheHelpLinkAndManualGapControlsAndTheReaderHelpLinkShowsItsMessage()
        {
            using (var ui = MainWindow(null, ReaderList.Grey()))
            {
                var document = ui.Documents[0];
                // Counts how many of the three toggled controls are visible, read on the UI
                // thread.
                int Shown() => ui.Read(() => new[] { Get(ui.Main, "AdvancedSettingsLink"), Get(document, "perspectiveButton"), Get(document, "rollButton") }.Count(c => ((Control)c).Visible));
                // Calls OnKeyDown directly with Ctrl+Alt+G rather than sending real key input.
                void Toggle() => ui.Do(() => Call(ui.Main, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Alt | Keys.G)));

                Assert.Equal(0, Shown());
                Toggle();
                Assert.Equal(3, Shown());
                // A null link is enough for the handler to show its message.
                ui.Do(() => Call(Get(document, "helpLink"), "OnLinkClicked", new LinkLabelLinkClickedEventArgs(null)));
                Assert.Contains(ResourceStrings.StringLookup.GetString(8998), ui.Seen);
                Toggle();
                Assert.Equal(0, Shown());
            }
        }
    }
}
