using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanCalibrator;
using static BottomScanCalibrator.BSConstants;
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
        /// Shows the wait dialog modally and blocks this thread until it closes. RenewWaitDialog
        /// must have assigned WaitDialog first, or there is no dialog to show.
        /// </summary>
        private void ShowWaitingDialog(object state)
        {
            WaitDialog.ShowDialog();
        }

        /// <summary>
        /// Builds one wait dialog and subscribes every open document to it. All documents share
        /// that single instance, so it must exist before the loop starts.
        /// </summary>
        private void RenewWaitDialog(object state)
        {
            WaitDialog = new WaitingDialog(
                ResourceStrings.StringLookup.GetString(15094),
                ReadySignal
            );

            // Each document gets its reconnection subscriptions bound to the same WaitDialog. A
            // document added after this loop is not covered until this method runs again.
            foreach (var document in Documents)
            {
                document.AddReconnectionSubscriptions(WaitDialog);
            }
        }

        #endregion PTP Refresh Task

        /// <summary>
        /// Turns a belt speed and a resolution into the longest exposure, in us, before the belt
        /// moves one pixel. For example, 50 dpmm and 0.5 m/s give 1000 / 50 / 0.5 = 40. A speed
        /// of zero or below skips the formula and returns 100, so the division by speed never sees
        /// zero or a negative value.
        /// </summary>
        internal static int ComputeMaximumExposure(double beltSpeed_mps, double resolution_dpmm)
        {
            if (beltSpeed_mps <= 0) return DefaultMaxExposure_us;
            // Divides 1000 by the resolution first, then by the speed. Only the speed is guarded
            // here, so the resolution must be above zero for a meaningful result.
            return (int)RoundValue(1000.0 / resolution_dpmm / beltSpeed_mps);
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
                    errorDialog.ShowDialog();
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
                    ResourceStrings.StringLookup.GetString(20646)
                );
                return;
            }

            // Unlike ShowErrorDialog, this disposes in try/finally rather than a using block. The
            // effect is the same: the dialog is disposed whether or not showing it throws.
            ErrorDialog errorDialog = new ErrorDialog(
                ResourceStrings.StringLookup.GetString(20646),
                exception.StackTrace,
                BSConstants.ErrorSeverity.Critical
            );
            try
            {
                errorDialog.ShowDialog();
            }
            finally
            {
                if (errorDialog != null)
                    errorDialog.Dispose();
            }
        }

        /// <summary>
        /// Process.Start with a path opens it through the shell. The returned Process can be null
        /// when no new process is started, so callers must not assume it is set.
        /// </summary>
        private System.Diagnostics.Process OpenOutputFolder()
        {
            return System.Diagnostics.Process.Start(ReportFilePath);
        }

        private void ApplyManualGapSetting(DeviceDocument document)
        {
            document.SetManualGapControlsVisible(UseManualGap);
        }

        internal static object GetResourceString(int id)
        {
            return ResourceStrings.StringLookup.GetString(id);
        }
    }
}
