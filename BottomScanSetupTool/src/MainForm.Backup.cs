/*
 * Extends MainForm with parallel work over every device in Documents. One path sets each
 * document's static calibration flag on the thread pool and awaits all of them. BackUpAll saves
 * each camera's config, optionally backs it up, reboots it concurrently, collects failing camera
 * names, and shows one error dialog once every task ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        private async Task ProcessDevicesAsync(bool isStaticCalibrationModeDone)
        {
            await Task.WhenAll(Documents.Select(document => StartDeviceWork(document, isStaticCalibrationModeDone)));
        }

        private Task StartDeviceWork(DeviceDocument document, bool isStaticCalibrationModeDone)
        {
            return Task.Run(() => document.IsStaticCalibrationModeDone = isStaticCalibrationModeDone);
        }

        private async void BackUpAll(bool backUp, bool reportSuccess)
        {
            // A concurrent bag is used because the device tasks add names from different threads
            // at the same time.
            var cameraServiceFailures = new ConcurrentBag<string>();

            List<Task> backUpTasks = Documents.Select(device => Task.Run(() =>
            {
                try
                {
                    device.Camera.SaveConfig();

                    // A failed backup names the camera like a failed reboot does.
                    if (backUp && !device.BackupCamera(DataFolderPath, installationParameters.MRSGroupName + "_NoUpdateFile_" + SanitizeFileName(DateTime.UtcNow.ToString())))
                    {
                        cameraServiceFailures.Add(device.Camera.DeviceName);
                    }

                    // The reboot is still attempted when the backup step failed.
                    if (!device.Camera.Reboot())
                    {
                        cameraServiceFailures.Add(device.Camera.DeviceName);
                    }
                }
                catch
                {
                    // An exception from any step records the camera, so one camera may appear
                    // twice; Distinct below removes the duplicates.
                    cameraServiceFailures.Add(device.Camera.DeviceName);
                }
            })).ToList();

            await Task.WhenAll(backUpTasks);

            if (!cameraServiceFailures.IsEmpty)
            {
                string errorMsg = "未成功與以下相機通訊：" + Environment.NewLine
                    + string.Join(Environment.NewLine, cameraServiceFailures.Distinct());

                MessageBox.Show(errorMsg, "訊息提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
