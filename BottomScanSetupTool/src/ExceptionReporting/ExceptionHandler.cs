/*
 * Sends exceptions from the AppDomain unhandled-exception event and the Windows Forms
 * thread-exception event, whose handler signatures the first two methods match, into one shared
 * handler. Known VisionPro calibration failures and messages that mention XPM3 get a specific
 * message box, and the program keeps running. Any other exception is written to a timestamped log
 * under Documents, together with the product name and version and encrypted as one block. The user
 * is then told the path, and Application.Exit is called. The class holds no state.
 */
using Cognex.VisionPro.Exceptions;
using StringEncryption;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ExceptionReporting
{
    internal class ExceptionHandler
    {

        public static void OnUnhandledException(object sender,
                   UnhandledExceptionEventArgs args)
        {
            MSCSUnhandledExceptionHandler((Exception)args.ExceptionObject);
        }

        public static void OnThreadException(object sender,
                   ThreadExceptionEventArgs args)
        {
            MSCSUnhandledExceptionHandler(args.Exception);
        }

        private static void MSCSUnhandledExceptionHandler(Exception e)
        {
            // GetType().Equals tests the exact type, so derived classes do not match these
            // branches; a CogException subclass that is not listed falls through to the XPM3 check
            // or to the log branch.
            if (e.GetType().Equals(typeof(CogCalibFixDotCorrespondenceFailedException)))
            {
                MessageBox.Show("Not enough dots are found or there is a mismatch in the dots found." + Environment.NewLine
                  + "Check the calibration plate and the dot detection settings.");
            }
            else if (e.GetType().Equals(typeof(CogCalibFixTooFewVerticesException)))
            {
                MessageBox.Show("Not enough dots are found or there is a mismatch in the dots found." + Environment.NewLine
                  + "Try decreasing minimum required dots or check detection settings.");
            }
            else if (e.GetType().Equals(typeof(CogException)))
            {
                MessageBox.Show("Something is wrong with the image types provided, could not perform operation");
            }
            else if (e.Message.Contains("XPM3"))
            {
                MessageBox.Show("An error has occurred when trying to find XPM3." + Environment.NewLine
                  + "Please make sure XPM3 is installed and the minimum version required for this application is running.");
            }
            else
            {
                string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                string errorLogDirectory = System.IO.Path.Combine(documentsPath, @"Cognex", @"BottomScanSetupTool", @"ErrorLog");
                System.IO.Directory.CreateDirectory(errorLogDirectory);
                // Hyphens replace colons in the time because Windows file names cannot contain
                // colons. The resolution is one second, so two errors in the same second share a
                // file, and WriteErrToLog appends the second entry.
                string logFilePath = System.IO.Path.Combine(errorLogDirectory, String.Format("MultisideCalibrationSoftware_Error_Log {0:yyyy-MM-dd_HH-mm-ss}.log", DateTime.Now));

                // {2} is the newline, used three times: a Product line, a Revision line, a blank
                // line, then e.ToString(), which includes the exception type, message and stack
                // trace.
                string msscErrDetails = String.Format("Product: {0}{2}Revision: {1}{2}{2}{3}", Application.ProductName, Application.ProductVersion, Environment.NewLine, e);
                msscErrDetails = StringCipher.EncryptString(msscErrDetails);

                // Write the message:
                WriteErrToLog(logFilePath, msscErrDetails);

                // MessageBox.Show blocks until it is dismissed, so the exit below happens only
                // after the user has seen the log path.
                MessageBox.Show(
                  "An error has occurred that should not occur in normal program operation. A log file with the details of this issue has been written to:" + Environment.NewLine
                  + logFilePath + Environment.NewLine
                  + "Please contact our customer service and send the log file for analysis. The program will now exit.");

                Application.Exit();
            }
        }
        /// <summary>
        /// Writes the error message to the log.
        /// </summary>
        /// <param name="logPath">Full path of the log file.</param>
        /// <param name="errMessage">String message that will be written to the log</param>
        private static void WriteErrToLog(string logPath, string errMessage)
        {
            // The file is created if it is missing and appended to otherwise; WriteLine ends each
            // entry with a newline, so entries added to the same file stay on separate lines.
            if (!File.Exists(logPath))
            {
                using (StreamWriter sw = File.CreateText(logPath))
                {
                    sw.WriteLine(errMessage);
                }
            }
            else
            {
                using (StreamWriter sw = File.AppendText(logPath))
                {
                    sw.WriteLine(errMessage);
                }
            }
        }
    }
}
