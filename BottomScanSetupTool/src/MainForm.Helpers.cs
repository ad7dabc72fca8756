using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanCalibrator;
using static BottomScanCalibrator.EncoderUtilities;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using LinkLabel=System.Windows.Forms.LinkLabel;


namespace BottomScanSetupTool
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region PTP Refresh Task 

        /// <summary>
        /// Shows the wait dialog modally and blocks this thread until it closes. ProcessAllDevices
        /// must have assigned WaitDialog first, or there is no dialog to show.
        /// </summary>
        private void ShowWaitingDialog(object sender)
        {
            WaitDialog.ShowDialog();
        }

        /// <summary>
        /// Builds one wait dialog and subscribes every open document to it. All documents share
        /// that single instance, so it must exist before the loop starts.
        /// </summary>
        private void ProcessAllDevices(object sender)
        {
            WaitDialog = new WaitingDialog(
                (string)ResourceStrings.StringLookup.GetString(15094),
                ReadySignal
            );

            // Each document gets its reconnection subscriptions bound to the same WaitDialog. A
            // document added after this loop is not covered until this method runs again.
            foreach (var document in Documents)
            {
                AddReconnectionSubscriptions2(document, WaitDialog);
            }
        }

        #endregion PTP Refresh Task

        /// <summary>
        /// Turns a ratio and a frame rate into a whole step count. For example, fps 50 and ratio
        /// 0.5 give 1000 / 50 / 0.5 = 40. A ratio of zero or below skips the formula and returns
        /// 100, so the division by ratio never sees zero or a negative value.
        /// </summary>
        internal static int ComputeStepCount(double ratio, double fps)
        {
            if (ratio <= 0) return 100;
            // Divides 1000 by fps first, then by ratio. Only ratio is guarded here, so fps must be
            // above zero for a meaningful result.
            return (int)RoundValue(1000.0 / fps / ratio);
        }

        /// <summary>
        /// Shows the high-severity error dialog with the exception's stack trace. With a null
        /// exception there is no trace to show, so only a plain message box with the same text
        /// appears.
        /// </summary>
        internal static void ShowErrorDialog(Exception exception)
        {
            if (exception != null)
            {
                // The using block disposes the dialog after its modal run ends, including when
                // ShowDialog throws.
                using (var errorDialog = new ErrorDialog(
                    ResourceStrings.StringLookup.GetString(20556),
                    exception.StackTrace,
                    BSConstants.ErrorSeverity.Critical
                ))
                {
                    // Modal, so this call returns only after the user closes the dialog.
                    ShowFormDialog(errorDialog);
                }
            }
            else
                System.Windows.Forms.MessageBox.Show(ResourceStrings.StringLookup.GetString(20556));
        }

        /// <summary>
        /// Displays error dialog to user if possible.
        /// </summary>
        internal static void ReportException(Exception exception)
        {
            // A null exception has no stack trace, so only the plain message box is shown and no
            // dialog is built.
            if (exception == null)
            {
                System.Windows.Forms.MessageBox.Show(
                    (string)ResourceStrings.StringLookup.GetString(20646)
                );
                return;
            }

            // Unlike ShowErrorDialog, this reads the trace through GetExceptionStackTrace and
            // disposes in try/finally rather than a using block. The effect is the same: the
            // dialog is disposed whether or not showing it throws.
            ErrorDialog errorDialog = new ErrorDialog(
                (string)ResourceStrings.StringLookup.GetString(20646),
                (string)GetExceptionStackTrace(exception),
                BSConstants.ErrorSeverity.Critical
            );
            try
            {
                ShowFormDialog(errorDialog);
            }
            finally
            {
                if (errorDialog != null)
                    DisposeObject(errorDialog);
            }
        }

        /// <summary>
        /// Process.Start with a path opens it through the shell. The returned Process can be null
        /// when no new process is started, so callers must not assume it is set.
        /// </summary>
        private System.Diagnostics.Process OpenOutputFolder()
        {
            return System.Diagnostics.Process.Start(StatusText);
        }

        private void ApplyIncludeDebugData(DeviceDocument newDoc)
        {
            newDoc.SetUsingManualGap(IsClosing);
        }

        internal static object GetResourceString(int id)
        {
            return ResourceStrings.StringLookup.GetString(id);
        }

        /// <summary>
        /// NumericUpDown keeps Minimum &lt;= Value &lt;= Maximum. Lowering Maximum below Value
        /// pulls Value (and Minimum if needed) down with it.
        /// </summary>
        internal static void SetNumericMaximum(object numeric, decimal value)
        {
            ((System.Windows.Forms.NumericUpDown)numeric).Maximum = value;
        }

        /// <summary>
        /// Raising Minimum above Value or Maximum moves those up to match, so the order of range
        /// updates changes the final Value.
        /// </summary>
        internal static void SetNumericMinimum(object numeric, decimal value)
        {
            ((System.Windows.Forms.NumericUpDown)numeric).Minimum = value;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when value lies outside Minimum..Maximum. Set the
        /// range before the value.
        /// </summary>
        internal static void SetNumericValue(object numeric, decimal value)
        {
            ((System.Windows.Forms.NumericUpDown)numeric).Value = value;
        }

        /// <summary>
        /// Throws OverflowException for NaN, infinities, or magnitudes beyond the decimal range.
        /// Precision beyond decimal's digits is rounded.
        /// </summary>
        internal static decimal ToDecimal(double value)
        {
            return (decimal)value;
        }

        internal static DialogResult ShowFormDialog(object form)
        {
            // Modal show that blocks until the form closes. Dialogs shown this way are not
            // disposed on close, which is why callers dispose them.
            return ((System.Windows.Forms.Form)form).ShowDialog();
        }

        internal static void DisposeObject(object disposable)
        {
            ((System.IDisposable)disposable).Dispose();
        }

        internal static object GetNewLine()
        {
            return System.Environment.NewLine;
        }

        internal static DialogResult ShowMessageBoxWithIcon(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show((string)text, (string)caption, buttons, icon);
        }

        internal static void CloseForm(object form)
        {
            ((System.Windows.Forms.Form)form).Close();
        }

        internal static object GetMrsGroupName(object parameters)
        {
            return ((BSInstallationParameters)parameters).MRSGroupName;
        }

        /// <summary>
        /// A null argument is concatenated as an empty string. A non-string argument throws
        /// InvalidCastException at the cast.
        /// </summary>
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return (string)first + (string)second + (string)third;
        }

        internal static DialogResult ShowMessage(object text)
        {
            return System.Windows.Forms.MessageBox.Show((string)text);
        }

        internal static void UpdateApplicationParameters(object dialog, object parameters)
        {
            ((ApplicationParametersDialog)dialog).UpdateParameters((BSInstallationParameters)parameters);
        }

        internal static DialogResult ShowApplicationParametersDialog(object dialog, bool showFirstTimeNote, MeasurementSystem measurementSystem)
        {
            return ((ApplicationParametersDialog)dialog).ShowDialog(showFirstTimeNote, measurementSystem);
        }

        /// <summary>
        /// Clamps a computed value to a floor, for example MaxInt(x, 1) keeps x from going below 1.
        /// </summary>
        internal static int MaxInt(int first, int second)
        {
            return Math.Max(first, second);
        }

        internal static decimal IntToDecimal(int value)
        {
            return (decimal)value;
        }

        internal static int GetExposure2(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).Exposure;
        }

        internal static void ShowAnglesText(object display, object text)
        {
            ((SetupAnglesDisplay)display).SetStatusMessage((string)text);
        }

        internal static void SetInstallationParameters(object document, object parameters)
        {
            ((DeviceDocument)document).InstallationParameters = (BottomScanCalibrator.BSInstallationParameters)parameters;
        }

        internal static object GetStitchingTrainer(object document)
        {
            return ((DeviceDocument)document).StitchingTrainer;
        }

        internal static object GetCalibrationCheckerboard(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).CalibrationCheckerboard;
        }

        internal static void SetPhysicalCheckerBoard(object trainer, object checkerBoard)
        {
            ((BottomScanCalibrator.BSStitchingTrainer)trainer).PhysicalCheckerBoard = (BottomScanCalibrator.CalibrationCheckerBoard)checkerBoard;
        }

        internal static double GetTargetDpi(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).TargetResolution_dpi;
        }

        internal static void SetTargetDpi(object calibrator, double dpi)
        {
            ((BottomScanCalibrator.BSCalibrator)calibrator).TargetDPI = dpi;
        }

        internal static double GetGain(object parameters)
        {
            return ((BottomScanCalibrator.BSInstallationParameters)parameters).Gain;
        }

        internal static decimal GetNumericMinimum(object numeric)
        {
            return ((System.Windows.Forms.NumericUpDown)numeric).Minimum;
        }

        /// <summary>
        /// Decimal counterpart of MaxInt, suited to raising a value to a NumericUpDown's Minimum
        /// before assigning it.
        /// </summary>
        internal static decimal MaxDecimal(decimal first, decimal second)
        {
            return Math.Max(first, second);
        }

        internal static object GetApplicationInstallationParameters(object dialog)
        {
            return ((ApplicationParametersDialog)dialog).InstallationParameters;
        }

        internal static object RunTask(object action)
        {
            // Queues the action on the thread pool. Exceptions surface only through the returned
            // Task, not at this call.
            return System.Threading.Tasks.Task.Run((System.Action)action);
        }

        internal static void ShowChangedSettings(object dialog, AppStep appStep)
        {
            ((ChangedSettingsDialog)dialog).ShowDialog(appStep);
        }

        internal static void ShowExceptionReport(object exception)
        {
            ShowErrorDialog((System.Exception)exception);
        }

        internal static void SetReportApplicationParameters(object report, object parameters)
        {
            ((ReportData)report).ApplicationParameters = (BSInstallationParameters)parameters;
        }

        internal static void SetReportUnits(object report, MeasurementSystem value)
        {
            ((ReportData)report).CurrentUnits = value;
        }

        internal static bool IsReportUserDataValid(object report)
        {
            return ((ReportData)report).UserDataValid;
        }

        internal static object GetExceptionStackTrace(object exception)
        {
            return ((System.Exception)exception).StackTrace;
        }
    }
}
