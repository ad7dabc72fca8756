/*
 * Three async handlers share one pattern: disable the button that started the work, await a
 * long-running operation, then enable that button again. The roll and perspective handlers receive
 * failures as a returned exception rather than a thrown one. They map that exception to message
 * boxes whose text and captions come from numbered resource strings. The device-settings handler
 * shows a modal waiting dialog while a camera connection task runs, then acts on the task's
 * integer result.
 */
using System;
using System.Windows.Forms;
using Cognex.VisionPro;
using Cognex.VisionPro.Exceptions;
using BottomScanCalibrator;
using System.Threading.Tasks;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument : UserControl
    {

        /// <summary>
        /// Disabling the roll button first keeps a second run from starting while this one is
        /// awaited; the button is enabled again after any error has been reported.
        /// </summary>
        private async void StartRollTool()
        {
            this.rollButton.Enabled = false;
            // A null result means success, and no branch below shows a message for it.
            Exception error = await RunRollTool(null, null);
            var securityError = error as Cognex.VisionPro.Exceptions.CogSecurityViolationException;
            if (securityError != null)
            {
                MessageBox.Show(ResourceStrings.StringLookup.GetString(35718) + securityError.Message, ResourceStrings.StringLookup.GetString(35884));
            }
            else
            {
                // Tool failures can arrive wrapped in an AggregateException. Too-few-vertices fit
                // errors are shown with their message; any other inner exception gets the general
                // failure message, as an unwrapped error does.
                var aggregate = error as AggregateException;
                if (aggregate != null)
                {
                    // Each inner exception gets its own message box, so an aggregate holding two
                    // failures shows two dialogs one after the other.
                    foreach (Exception inner in aggregate.InnerExceptions)
                    {
                        if (inner is Cognex.VisionPro.Exceptions.CogCalibFixTooFewVerticesException)
                        {
                            MessageBox.Show(ResourceStrings.StringLookup.GetString(35938) + inner.Message, ResourceStrings.StringLookup.GetString(36064));
                        }
                        else
                            MessageBox.Show(ResourceStrings.StringLookup.GetString(35938), ResourceStrings.StringLookup.GetString(36064));
                    }
                }
                else if (error != null)
                {
                    MessageBox.Show(ResourceStrings.StringLookup.GetString(35938), ResourceStrings.StringLookup.GetString(36064));
                }
            }
            this.rollButton.Enabled = true;
        }
        private async void StartPerspectiveTool()
        {
            this.perspectiveButton.Enabled = false;
            Exception error = await RunPerspectiveTool(null, null);
            // A timeout is checked before the other error types and gets its own message; the
            // later branches follow the roll handler but use a different caption string.
            if (error is TimeoutException)
            {
                MessageBox.Show(ResourceStrings.StringLookup.GetString(35522), ResourceStrings.StringLookup.GetString(35644));
            }
            else
            {
                var securityError = error as Cognex.VisionPro.Exceptions.CogSecurityViolationException;
                if (securityError != null)
                {
                    MessageBox.Show(ResourceStrings.StringLookup.GetString(35718) + securityError.Message, ResourceStrings.StringLookup.GetString(35884));
                }
                else
                {
                    var aggregate = error as AggregateException;
                    if (aggregate != null)
                    {
                        foreach (Exception inner in aggregate.InnerExceptions)
                        {
                            if (inner is Cognex.VisionPro.Exceptions.CogCalibFixTooFewVerticesException)
                            {
                                MessageBox.Show(ResourceStrings.StringLookup.GetString(35938) + inner.Message, ResourceStrings.StringLookup.GetString(35644));
                            }
                            else
                                MessageBox.Show(ResourceStrings.StringLookup.GetString(35938), ResourceStrings.StringLookup.GetString(35644));
                        }
                    }
                }
            }
            this.perspectiveButton.Enabled = true;
        }
        private async void LoadDeviceSettings()
        {
            this.reconnectButton.Enabled = false;
            Task<int> restoreTask = ConnectCamera(false, true, "", "");
            // The dialog text joins a localized prefix with the device name, and the using
            // declaration disposes the dialog when the method ends.
            using var waitingDialog = new WaitingDialog(string.Concat(ResourceStrings.StringLookup.GetString(36124), this.DeviceName), restoreTask);
            waitingDialog.ShowDialog();
            // ShowDialog returns only when the waiting dialog closes; awaiting the task then
            // yields the connection result, and only a zero result enables the device controls.
            if (await restoreTask == 0)
            {
                PostEnabledState(true);
            }
            this.reconnectButton.Enabled = true;
        }
    }
}
