/*
 * Runs the launcher's Main on its own STA thread with a leftover camera settings file in
 * application data, once intact and once truncated, and checks that the file is deleted, which
 * windows open in which order, and the main window's state. A WinForms timer on that thread notes
 * and closes each startup window; when the main window comes up after the other two it is closed
 * and the thread's message loop is ended, so Join returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using BottomScanCalibrator;
using BottomScanSetupTool;
using Xunit;

namespace BottomScan.Tests
{
    [Collection("Readers")]
    public class StartTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LauncherReadsBackTheLeftoverSettingsAndOpensTheMainWindowInItsFirstState(bool whole)
        {
            // The leftover settings file holds one stored camera setting with a full image size.
            string leftover = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EAGLE-360", "BSSetupTool", "DorsaRioCameraSettings.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(leftover));
            using (var stream = File.Create(leftover))
                new XmlSerializer(typeof(List<BSStoredCameraSettings>)).Serialize(stream, new List<BSStoredCameraSettings> { new BSStoredCameraSettings { ImageSize = ImageSize.Full } });
            // A file cut short by a crash while it was written is dropped as well.
            if (!whole) File.WriteAllText(leftover, File.ReadAllText(leftover).Substring(0, 120));
            Exception error = null;

            var seen = new List<string>();
            MainForm main = null;
            var ui = new Thread(() =>
            {
                WindowJobsTests.TakeOverUiPosts();
                // Each window the start opens is noted and closed once it shows.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Enumerable.Reverse(WindowJobsTests.OpenForms()))
                    {
                        // The main window is taken only after two other windows were seen and the
                        // report info dialog is gone; closing it and ExitThread end Main's message
                        // loop.
                        if (form is MainForm m) { if (main == null && seen.Count >= 2 && !WindowJobsTests.OpenForms().Any(f => f is EditReportInfoDlg)) { main = m; m.Close(); Application.ExitThread(); } continue; }
                        // A window is handled only the first time it is seen, so the order in seen
                        // is the order of first appearance.
                        if (seen.Contains(form.GetType().Name)) continue;
                        seen.Add(form.GetType().Name);
                        // The parameters are confirmed with their defaults; anything else would close the program.
                        if (form is ApplicationParametersDialog)
                            WindowJobsTests.Call(form, "buttonOK_Click", null, EventArgs.Empty);
                        else
                            form.Close();
                    }
                };
                timer.Start();
                // Main is static and non-public, so it is called through reflection, and an
                // exception it throws arrives wrapped in TargetInvocationException and is
                // unwrapped into error.
                try { typeof(MainForm).Assembly.GetType("SetupTool.SetupLauncher").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null); }
                catch (System.Reflection.TargetInvocationException e) { error = e.InnerException; }
            });
            // Windows Forms needs a single-threaded apartment thread.
            ui.SetApartmentState(ApartmentState.STA);
            // As a background thread a hung launcher cannot keep the test process alive after the
            // 60 second wait fails.
            ui.IsBackground = true;
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(60)));
            Assert.Null(error);

            Assert.False(File.Exists(leftover));
            Assert.Equal(new[] { "ApplicationParametersDialog", "EditReportInfoDlg" }, seen);
            Assert.Equal(BSConstants.AppState.NothingInProgress, main.ApplicationState);
        }
    }
}
