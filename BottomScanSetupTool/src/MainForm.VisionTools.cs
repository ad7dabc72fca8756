using BottomScanCalibrator;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Runs the chosen tool on every device at once and blocks the form behind a waiting dialog
        /// until all runs finish. If any device fails, its name is listed and the rest of the
        /// workflow is skipped. Camera updates are resubscribed on both the failure and the success
        /// paths. The early return below happens before any unsubscribe, so nothing needs restoring
        /// there.
        /// </summary>
        private async void RunToolOnDevices(VisionTool tool)
        {
            // One device with an image is enough to proceed. Devices without one still run and
            // fail individually in RunToolAsync.
            if (!Documents.Any(x => x.HasImage))
            {
                MessageBox.Show(ResourceStrings.StringLookup.GetString(36188));
                return;
            }

            Documents.ForEach(device => device.UnsubscribeCameraUpdates());

            // Each task starts as the dictionary is built, so all devices run concurrently. Keying
            // by DeviceName means two devices with the same name make ToDictionary throw.
            var tasks = Documents.ToDictionary(x => x.DeviceName, device => RunToolAsync(device, tool));
            var allTasks = Task.WhenAll(tasks.Values);

            using (var waitingDialog = new WaitingDialog(ResourceStrings.StringLookup.GetString(36334), allTasks))
            {
                waitingDialog.ShowDialog();
            }

            await allTasks;

            // A non-null exception marks a failed device. Reading Result does not block here
            // because allTasks has already completed.
            var failed = tasks.Keys.Where(name => tasks[name].Result != null);
            if (failed.Any())
            {
                MessageBox.Show(string.Format(ResourceStrings.StringLookup.GetString(36390), tool, Environment.NewLine,
                        string.Join(ResourceStrings.StringLookup.GetString(36460) + Environment.NewLine + ResourceStrings.StringLookup.GetString(30234), failed))
                    + Environment.NewLine + ResourceStrings.StringLookup.GetString(36466),
                    string.Format(ResourceStrings.StringLookup.GetString(36582), tool));

                anglesDisplay.Reset(true);
                Documents.ForEach(device => device.SubscribeCameraUpdates());
                return;
            }

            if (tool == VisionTool.Train)
            {
                // Shifts are paired with devices by position, so shift i goes to Documents[i].
                // Documents beyond shifts.Count keep their current shift values.
                var shifts = GetImageShifts().ToList();

                for (int i = 0; i < shifts.Count; i++)
                {
                    Documents[i].Camera.Parameters.ImageShiftX = shifts[i].X;
                    Documents[i].Camera.Parameters.ImageShiftY = shifts[i].Y;
                }

                await TrainCamerasAsync();
            }
            else
            {
                anglesDisplay.RefreshDevicesAsync(Documents);
            }

            Documents.ForEach(device => SubscribeAndFinish(device));
        }

        private void SubscribeAndFinish(DeviceDocument device)
        {
            // Image updates resume, and the tool's result image is kept for the report.
            device.SubscribeCameraUpdates();
            device.SaveReportImage(Report, true);
        }

        /// <summary>
        /// Reports failure by returning an exception instead of throwing, and returns null on
        /// success. An unknown tool value is the one case that throws.
        /// </summary>
        private async Task<Exception> RunToolAsync(DeviceDocument document, VisionTool tool)
        {
            if (!document.HasImage)
                return new ArgumentNullException(ResourceStrings.StringLookup.GetString(36618));

            Task<Exception> task;
            switch (tool)
            {
                case VisionTool.Perspective:
                    task = document.RunPerspectiveTool(null, null);
                    break;
                case VisionTool.Roll:
                    task = document.RunRollTool(null, null);
                    break;
                case VisionTool.Train:
                    task = document.ParseSliceDetailsAndTrain(null, null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(ResourceStrings.StringLookup.GetString(36658), tool, null);
            }

            // WhenAny waits without rethrowing, so a faulted task is reported below as a failure.
            await Task.WhenAny(task);

            if (task.IsFaulted)
                return task.Exception;

            if (task.Result != null)
                return task.Result;

            // Only successful runs refresh the cached calibration values for this device.
            CalibrationValueCache[document.DeviceName] = document.GetCalibrationValues();
            return null;
        }
    }
}
