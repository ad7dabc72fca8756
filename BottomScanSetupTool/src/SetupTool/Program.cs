using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using BottomScanCalibrator;
using BottomScanSetupTool;
using Bootstrap;
using ExceptionReporting;
using Newtonsoft.Json;
using System.Globalization;

namespace SetupTool
{
    static class SetupLauncher
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Invariant culture on this thread and as the default for new threads keeps number and
            // date parsing independent of the machine's regional settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            string cameraSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"EAGLE-360", @"BSSetupTool", @"DorsaRioCameraSettings.xml");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            StartupState.Initialize();

            MainForm mainForm = null;
            List<BSStoredCameraSettings> settingsAtError = null;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ExceptionHandler.OnUnhandledException);
            // The camera settings are taken while the main form still holds its readers; the handler
            // below may close it.
            Application.ThreadException += (sender, args) => settingsAtError = mainForm?.CurrentCameraSettings;
            Application.ThreadException += new ThreadExceptionEventHandler(ExceptionHandler.OnThreadException);
            // When the handler has closed every form to exit, those settings are saved as after a crash
            // (such an error never leaves Application.Run) and the process ends here: under Mono, an exit
            // from inside a modal dialog ends only that dialog's loop and leaves the main loop waiting.
            Application.ThreadException += (sender, args) =>
            {
                if (Application.OpenForms.Count != 0)
                    return;
                try
                {
                    if (settingsAtError != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(cameraSettingsPath));
                        using (var stream = File.Create(cameraSettingsPath))
                            new XmlSerializer(typeof(List<BSStoredCameraSettings>)).Serialize(stream, settingsAtError);
                    }
                }
                finally
                {
                    Environment.Exit(1);
                }
            };

            // A leftover file is read back and then deleted; a corrupt or partly written file is
            // deleted too, so it cannot stop every later start.
            if (File.Exists(cameraSettingsPath))
            {
                try
                {
                    XmlDocument leftoverDocument = new XmlDocument();
                    leftoverDocument.Load(cameraSettingsPath);
                    using (StringReader leftoverText = new StringReader(leftoverDocument.OuterXml))
                    {
                        XmlSerializer leftoverSerializer = new XmlSerializer(typeof(List<BSStoredCameraSettings>));
                        using (XmlTextReader leftoverReader = new XmlTextReader(leftoverText))
                        {
                            // DTDs are refused when the stored settings are read back.
                            leftoverReader.DtdProcessing = DtdProcessing.Prohibit;
                            leftoverSerializer.Deserialize(leftoverReader);
                        }
                    }
                }
                catch (Exception e) when (e is XmlException || e is InvalidOperationException)
                {
                }
                File.Delete(cameraSettingsPath);
            }

            // The form's fields capture this context, so posts from reader threads reach the UI thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            mainForm = new MainForm();
            // The form may close itself during construction; starting the message loop on a
            // disposed form would fail.
            if (mainForm.IsDisposed || mainForm.Disposing)
                return;
            try
            {
                Application.Run(mainForm);
            }
            catch (Exception)
            {
                // Settings are captured from the form after the crash so they survive on disk.
                List<BSStoredCameraSettings> crashSettings = mainForm.CurrentCameraSettings;

                XmlDocument crashDocument = new XmlDocument();
                XmlSerializer serializer = new XmlSerializer(crashSettings.GetType());
                using (var stream = new MemoryStream())
                {
                    serializer.Serialize(stream, crashSettings);
                    // The stream is rewound before loading, otherwise Load would start at the end
                    // and find no XML.
                    stream.Position = 0;
                    crashDocument.Load(stream);
                    Directory.CreateDirectory(Path.GetDirectoryName(cameraSettingsPath));
                    crashDocument.Save(cameraSettingsPath);
                }
                // Rethrowing keeps the original exception and stack for the unhandled exception
                // handlers.
                throw;
            }
        }
    }
}
