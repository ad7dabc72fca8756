using BottomScanCalibrator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using static BottomScanCalibrator.BSConstants;

namespace BottomScanSetupTool
{
    public partial class MainForm
    {
        private void OnEditDevicesClick(object sender, EventArgs e)
        {
            using (var editDevicesDialog = new EditDevicesDialog(this.SystemInfos)) // boot up Edit Devices dialog
            {
                editDevicesDialog.ShowDialog();

                if (editDevicesDialog.DialogResult != DialogResult.OK) // only continue if user clicks OK button
                    return;

                foreach (DeviceDocument document in Documents)
                {
                    // Old documents are cleaned up before SystemInfos and the tabs are replaced,
                    // so no events or connections outlive their tab.
                    document.Cleanup(); // disable events and close connections of the current DeviceDocuments
                }

                this.SystemInfos = editDevicesDialog.SystemsToUse;
                this.DevicePages.TabPages.Clear();
                this.CalibrationValueCache.Clear();

                // Handlers are detached before the thumbnails are cleared, so the removed
                // PictureBoxes hold no reference back to this form.
                foreach (Control thumbnail in thumbnailPanel.Controls)
                {
                    thumbnail.Click -= OnThumbnailClicked;
                }
                thumbnailPanel.Controls.Clear();
                DeviceList.Clear(); // clear ListView (don't worry, we'll be reconstructing it with the proper values below)

                // The user is asked only when some system was deleted; otherwise no data is kept.
                bool keepData = false;
                if (editDevicesDialog.SystemsToUse.Any(t => t.WasDeleted))
                {
                    keepData = MessageBox.Show(ResourceStrings.StringLookup.GetString(14710), "", MessageBoxButtons.YesNo) == DialogResult.Yes;
                }

                JoinStrings(this.SystemInfos.Where(t => t.WasDeleted).Select(t => t.MacAddress.ToString()).ToList());
                // The setup name is built once, so every device tab created in this edit shares
                // the same name and timestamp.
                string setupName = string.Concat(this.installationParameters.MRSGroupName, ResourceStrings.StringLookup.GetString(8456), SanitizeFileName(DateTime.UtcNow.ToString()));

                foreach (var systemInfo in this.SystemInfos) // for every BDD system to use
                {
                    AddDeviceTab(systemInfo, keepData, setupName); // create and initialize a DeviceDocument for that BDD system
                }

                foreach (DeviceDocument document in Documents.Where(t => t.Status == DeviceDocument.ConnectionStatus.DISCONNECTED))
                {
                    MessageBox.Show(document.DeviceName + ResourceStrings.StringLookup.GetString(14826));
                    RemoveDeviceFromUi(document);
                }

                foreach (DeviceDocument document in Documents.Where(t => t.Status == DeviceDocument.ConnectionStatus.NOT_INITIALIZED))
                {
                    MessageBox.Show(document.DeviceName + ResourceStrings.StringLookup.GetString(14930));
                    RemoveDeviceFromUi(document);
                }

                // With no devices left, the method returns before any events are subscribed or the
                // toolblock panel is refreshed.
                if (!Documents.Any()) // if no devices are left
                {
                    this.ApplicationState = AppState.NothingInProgress; // set state back to initial
                    return;
                }

                this.ApplicationState = AppState.ReadersConnected;

                List<string> boostDevices = Documents.Where(t => t.NeedsCoreBoost).Select(t => t.DeviceName).ToList();
                if (boostDevices.Any())
                {
                    new CoreBoostDialog(string.Join(ResourceStrings.StringLookup.GetString(15086), boostDevices)).ShowDialog();
                }

                this.WaitDialog = new WaitingDialog(ResourceStrings.StringLookup.GetString(15094), this.ReadySignal);
                // This must come after WaitDialog is created, because each document's reconnection
                // subscriptions are given that dialog.
                SubscribeDeviceEvents();
                ApplyInstallationParameters();

                this.RollOptions.SetDeviceDocuments(Documents); // re-display the toolblock panel
            }
        }

        private void SubscribeDeviceEvents()
        {
            foreach (DeviceDocument document in Documents)
            {
                document.ReaderDisconnected += OnReaderDisconnected;
                document.AddReconnectionSubscriptions(this.WaitDialog);
            }
        }

        private void OnReaderDisconnected(object sender, EventArgs e)
        {
            // Wait(0) only tests the signal without blocking, so the waiting dialog is shown only
            // while the ready signal is set.
            if (ReadySignal.Wait(0))
            {
                this.UiContext.Post(ShowWaitingDialog, null);
                // Subscribing here makes the device reprocessing in OnWaitDialogClosed follow this
                // dialog's closing; once only, though the signal may be freed and taken again
                // before the dialog has closed and been replaced.
                this.WaitDialog.FormClosed -= this.OnWaitDialogClosed;
                this.WaitDialog.FormClosed += this.OnWaitDialogClosed;
            }
        }

        private void OnWaitDialogClosed(object sender, FormClosedEventArgs e)
        {
            // The current dialog is captured before posting, so the dialog disposed is the one
            // that closed even if WaitDialog is replaced later.
            WaitingDialog closedDialog = this.WaitDialog;
            this.UiContext.Post(RenewWaitDialog, null);

            if (Documents.Any(t => t.Status == DeviceDocument.ConnectionStatus.DISCONNECTED))
            {
                MessageBox.Show
(
    ResourceStrings.StringLookup.GetString(15172)
    + Environment.NewLine
    + ResourceStrings.StringLookup.GetString(15262)
    + string.Join
(
    Environment.NewLine + ResourceStrings.StringLookup.GetString(15262),
    Documents.Where(t => t.Status == DeviceDocument.ConnectionStatus.DISCONNECTED)
    .Select(t => t.DeviceName)
)
    + Environment.NewLine
    + ResourceStrings.StringLookup.GetString(15270),
    ResourceStrings.StringLookup.GetString(15372),
    MessageBoxButtons.OK,
    MessageBoxIcon.Exclamation,
    MessageBoxDefaultButton.Button1,
    MessageBoxOptions.DefaultDesktopOnly
);
            }
            // Disposed after the message: under Mono a dialog disposed in its own FormClosed
            // never leaves its modal loop, and a message shown then closes at once.
            closedDialog.Dispose();
        }

        private void RunStaticSetup(string macAddresses)
        {
            StatusLoadContext context = new StatusLoadContext { OwnerForm = this, MacAddresses = macAddresses };

            context.Dialog = new WaitingDialog(ResourceStrings.StringLookup.GetString(15392), 60000);

            try
            {
                Task.Run<StaticSetupStatus>(context.LoadSetupStatus);
                // The modal dialog blocks the UI while LoadSetupStatus runs on a worker thread;
                // the task itself is not awaited.
                context.Dialog.ShowDialog();
            }
            finally
            {
                if (context.Dialog != null)
                {
                    context.Dialog.Dispose();
                }
            }
        }

        private StaticSetupStatus ApplyCalibrationToDevices(string macAddresses)
        {
            string calibrationName = string.Concat(ResourceStrings.StringLookup.GetString(15450), macAddresses);
            bool requestScanImages = true;

            int failureCount = 0;
            foreach (DeviceDocument document in Documents) // apply setup acquisition settings
            {
                // Each document returns its own failure count, and any nonzero total aborts with a
                // DMCC error.
                failureCount += document.ApplyCalibrationAcquisitionSettings(true, calibrationName, requestScanImages, (int)ExposureUpDown.Value, decimal.ToInt32(GainUpDown.Value));
                // Only the first document gets true, so scan images are requested from one camera
                // only.
                requestScanImages = false; // only scan request images for the first system that we apply acq settings for.
            }

            if (failureCount != 0) // if a system fails to receive the acq settings, error out.
            {
                return StaticSetupStatus.DmccError;
            }
            // Status is checked after the settings are sent, so a camera that dropped during the
            // apply still fails the setup.
            if (!Documents.All(t => t.Status == DeviceDocument.ConnectionStatus.CONNECTED))
            {
                return StaticSetupStatus.DmccError;
            }
            // The wait happens only once every camera took the settings and is connected; a false
            // result is reported as a PTP timeout.
            if (!WaitForPtpSync(PTPTimeout_min))
            {
                return StaticSetupStatus.PTPTimeout;
            }
            return StaticSetupStatus.Success;
        }

        private void AddDeviceTab(BSSystemInfoWrapper systemInfo, bool keepData, string setupName)
        {
            DeviceDocument document = new DeviceDocument(systemInfo, this.DataFolderPath, setupName, keepData)
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Dock = DockStyle.Fill, // set GUI properties of DeviceDocument
                Direction = this.installationParameters.Direction
            };
            this.DeviceList.Items.Add(document.DeviceName); // add the DeviceName to the ListView

            this.DevicePages.TabPages.Add(document.DeviceName); // create a new tab for DeviceDocument
            document.VisionToolRan += this.OnVisionToolRan;
            document.ImageArrived += OnImageArrived;
            ApplyManualGapSetting(document);
            // TabCount - 1 is the tab just added on the line above.
            this.DevicePages.TabPages[this.DevicePages.TabCount - 1].Controls.Add(document); // add DeviceDocument to it

            // 512x358 scaled by 1/4 gives about 128x89.5, so Zoom fills the 128x90 thumbnail with
            // almost no letterboxing.
            var im = new Bitmap(512, 358);
            using (var g = Graphics.FromImage(im))
            {
                g.Clear(ColorTranslator.FromHtml(ResourceStrings.StringLookup.GetString(15486))); // create a base image for display
            }

            PictureBox pictureBox = new PictureBox
            {
                Size = new Size(128, 90),
                BorderStyle = BorderStyle.FixedSingle,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = im
            };

            pictureBox.Click += OnThumbnailClicked; // show result as thumbnail and allow user to open the corresponding camera view by clicking

            thumbnailPanel.Controls.Add(pictureBox);

            return;
        }

        private void RemoveDeviceFromUi(DeviceDocument document)
        {
            document.Cleanup(); // disables events on DeviceDocument, and closes disposables

            // Thumbnails are matched to documents by position, which relies on AddDeviceTab adding
            // one thumbnail per document in the same order as the tabs.
            thumbnailPanel.Controls.RemoveAt(Documents.IndexOf(document));

            int i = 0;
            while (true) // remove the relevant TabPage and ListView item for the corresponding removed device
            {
                if (i < DevicePages.TabCount)
                {
                    if (DevicePages.TabPages[i].Text == document.DeviceName)
                    {
                        DevicePages.TabPages.RemoveAt(i);
                        // The ListView item is removed at the same index as the tab, because
                        // AddDeviceTab adds each device's list item and tab together, keeping the
                        // two in step.
                        DeviceList.Items.RemoveAt(i);
                        return;
                    }
                    i++;
                }
                else break;
            }
        }
    }
}
