/*
 * Drives the calibration workflow in MainForm for the readers held in Documents. It waits for the
 * readers' PTP clocks to settle, and it reacts to vision-tool runs and arriving images by
 * refreshing cached calibration values, thumbnails and button states. It also works out how far
 * each camera's image is shifted from the first camera's, using calibration points that
 * neighbouring cameras share. Device work runs either on all readers at once, with one progress
 * bar per reader and a timeout, or on BackgroundWorker threads that report to a WaitingDialog.
 * Events that may arrive on other threads are passed to the UI thread through UiContext.
 */
using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;
using BottomScanSetupTool.Properties;
using Cognex.DataMan.SDK;
using Cognex.VisionPro;
using Cognex.VisionPro.CalibFix;
using Cognex.VisionPro.ImageFile;
using Cognex.VisionPro3D;
using DevComponents.DotNetBar;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static BottomScanCalibrator.BSConstants;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Polls every reader until the PTP clock setup is settled or the timeout passes. Settled
        /// means each reports Slave or Master, with at most one Master: with none, every reader
        /// follows a master outside this setup. A reader found Disabled gets PTP switched on, and
        /// the pass counts as failed. Returns false if the deadline passes first.
        /// </summary>
        private bool WaitForPtpSync(double timeout_min)
        {
            bool settled = false;
            DateTime deadline = DateTime.Now.AddMinutes(timeout_min);
            while (!settled && DateTime.Now < deadline)
            {
                // Each pass starts out settled, and any reader that breaks the rule clears the
                // flag for that pass.
                settled = true;
                // This is reset on every pass, so a second Master counts only when it is seen in
                // the same pass as the first.
                bool masterFound = false;
                foreach (DeviceDocument reader in Documents)
                {
                    PTPStatus status = reader.RefreshPtpStatus();
                    if (status == PTPStatus.Disabled)
                    {
                        settled = false;
                        reader.Camera.RenewPtpEnable();
                    }
                    else if (status == PTPStatus.Master)
                    {
                        if (masterFound)
                        {
                            settled = false;
                        }
                        else
                        {
                            masterFound = true;
                        }
                    }
                    else if (status != PTPStatus.Slave)
                    {
                        settled = false;
                    }
                    // The first reader that fails stops the pass, so the readers after it are not
                    // polled until the next pass.
                    if (!settled)
                    {
                        break;
                    }
                }
                // The sleep also follows a settled pass, so success costs 3 s more. The deadline
                // is only checked at the top of the loop, so a run can go past the timeout by up
                // to one pass plus 3 s.
                Thread.Sleep(3000);
            }
            // If no pass settles, this is false. With an empty Documents list the first pass leaves
            // it true.
            return settled;
        }

        private void OnVisionToolRan(object sender, EventArgs e)
        {
            // The sender must be a DeviceDocument. Its cache entry is replaced, keyed by
            // DeviceName.
            DeviceDocument reader = (DeviceDocument)sender;
            CalibrationValueCache[reader.DeviceName] = reader.GetCalibrationValues();
            // Run stays enabled only while the installation parameters and the calibrators still
            // allow it after this tool run.
            RunButton.Enabled = CanStartCalibration();
            RollToleranceLabel.Visible = InstructionLabel.Visible = Calibrators.Any(c => c.IsRollOutOfTolerance);
            anglesDisplay.RefreshDevicesAsync(Documents);
        }

        private void OnImageArrived(object sender, ImageArrivedDeviceDocumentEventArgs e)
        {
            // The thumbnail update is queued on UiContext, so the control is touched on that
            // context's thread and not on the thread that raised the event.
            UiContext.Post(new SendOrPostCallback((o) =>
                {
                    PerformImageArrived(e);
                }), null);
        }

        private void PerformImageArrived(ImageArrivedDeviceDocumentEventArgs e)
        {
            // The thumbnail at the document's position shows the new image.
            int i = Documents.IndexOf(e.Document);
            // The index is -1 when the document is no longer in Documents. Otherwise
            // thumbnailPanel.Controls must hold PictureBoxes in the same order as Documents.
            if (i >= 0)
                ((PictureBox)thumbnailPanel.Controls[i]).Image = e.Image;
        }

        private void AcquireFirstDocument(object sender, EventArgs e)
        {
            // Only the first document that has a camera acquires an image. With none, the click
            // does nothing.
            DeviceDocument reader = Documents.FirstOrDefault(c => c.Camera != null);
            if (reader == null)
            {
                return;
            }
            reader.Acquire();
        }

        private void OnPerspectiveClicked(object sender, EventArgs e)
        {
            RunToolOnDevices(VisionTool.Perspective);
        }

        private void OnRollClicked(object sender, EventArgs e)
        {
            RunToolOnDevices(VisionTool.Roll);
        }

        private void OnTrainClicked(object sender, EventArgs e)
        {
            RunToolOnDevices(VisionTool.Train);
        }

        private IEnumerable<ImageShift> GetImageShifts()
        {
            // The results are taken in Documents order, so the shifts come out in the same camera
            // order.
            return BuildImageShifts(PairCalibrationPoints(Documents.Select(c => c.StitcherCalibrationResult).ToList()));
        }

        private static IEnumerable<ImageShift> BuildImageShifts(IReadOnlyList<Tuple<CalibrationPoint, CalibrationPoint>> list)
        {
            // The first camera is the reference, so its shift is (0,0). The list ends up with one
            // more entry than there are pairs.
            List<ImageShift> shifts = new List<ImageShift>() { new ImageShift(0, 0) };

            for (int i = 0; i < list.Count; i++)
            {
                // Each shift is the pixel offset of the matched pair plus the previous camera's
                // shift. Example: pair 0 with head (100,50) and tail (20,10) gives (80,40). Pair 1
                // with head (90,60) and tail (30,20) then gives (60+80, 40+40) = (140,80).
                shifts.Add(new ImageShift((list[i].Item1.X_pixel - list[i].Item2.X_pixel) + shifts[i].X, (list[i].Item1.Y_pixel - list[i].Item2.Y_pixel) + shifts[i].Y));
            }

            return shifts;
        }

        /// <summary>
        /// For each neighbouring pair of results, takes the first point with GridPositionY 0 in the
        /// first result that matches, by mm coordinates equal to within 1e-6 mm, a point with
        /// GridPositionY 2 in the next result. A neighbour pair with no match ends the list, so no
        /// later camera is given an offset meant for another in BuildImageShifts.
        /// </summary>
        private static List<Tuple<CalibrationPoint, CalibrationPoint>> PairCalibrationPoints(IReadOnlyList<StitcherCalibrationResult> results)
        {
            List<Tuple<CalibrationPoint, CalibrationPoint>> shiftList = new List<Tuple<CalibrationPoint, CalibrationPoint>>();

            // With fewer than two results the loop does not run and no pairs are returned.
            for (int i = 0; i < results.Count - 1; i++)
            {
                bool pointFound = false;
                foreach (CalibrationPoint headPoint in results[i].CalibrationPoints.Where(c => c.GridPositionY == 0))
                {
                    // Once a head point has been matched, the remaining head points are skipped,
                    // so each neighbour pair adds at most one tuple.
                    if (pointFound)
                    {
                        break;
                    }
                    foreach (CalibrationPoint tailPoint in results[i + 1].CalibrationPoints.Where(c => c.GridPositionY == 2))
                    {
                        // The same corner's mm values can differ in the last bits between the
                        // two calibrations, so they are compared within a small tolerance.
                        if (Math.Abs(headPoint.X_mm - tailPoint.X_mm) < 1e-6 && Math.Abs(headPoint.Y_mm - tailPoint.Y_mm) < 1e-6)
                        {
                            shiftList.Add(new Tuple<CalibrationPoint, CalibrationPoint>(headPoint, tailPoint));
                            pointFound = true;
                            break;
                        }
                    }
                }
                if (!pointFound)
                {
                    break;
                }
            }

            return shiftList;
        }

        private async void OnStaticCalibrationModeClicked(object sender, EventArgs e)
        {
            // Every button stays disabled while the static mode is being applied. After the await
            // they are all set to enabled, whatever state they were in before.
            InstallationParametersButton.Enabled = EditDevicesButton.Enabled = ToggleInputLinesButton.Enabled = ReportInfoButton.Enabled =
                BackupAllButton.Enabled = TrainButton.Enabled = RunButton.Enabled =
                PerspectiveButton.Enabled = AcquireButton.Enabled = GoStaticButton.Enabled =
                RollButton.Enabled = StaticCalibrationButton.Enabled = ExitButton.Enabled =
                SaveBackupRebootButton.Enabled = RollOptionsButton.Enabled = CaptureBothSidesButton.Enabled = false;
            await SetStaticCalibrationModeAsync(true);
            InstallationParametersButton.Enabled = EditDevicesButton.Enabled = ToggleInputLinesButton.Enabled = ReportInfoButton.Enabled =
                BackupAllButton.Enabled = TrainButton.Enabled = RunButton.Enabled =
                PerspectiveButton.Enabled = AcquireButton.Enabled = GoStaticButton.Enabled =
                RollButton.Enabled = StaticCalibrationButton.Enabled = ExitButton.Enabled =
                SaveBackupRebootButton.Enabled = RollOptionsButton.Enabled = CaptureBothSidesButton.Enabled = true;
            // The field is read after the await, and the worker thread has written it before
            // completing the task.
            MessageBox.Show(isStaticCalibrationModeDone ? Resources.STATIC_CALIBRATION_OCCURED : Resources.NO_STATIC_CALIBRATION_OCCURED,
                Resources.STATIC_CALIBRATION);
        }

        /// <summary>
        /// The parameter has the same name as the field, so the thread writes the field through
        /// this.
        /// </summary>
        private async Task SetStaticCalibrationModeAsync(bool isStaticCalibrationModeDone)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // The flags are set on a separate background thread, and the caller awaits the
            // TaskCompletionSource rather than blocking.
            new Thread(() =>
            {
                foreach (DeviceDocument reader in Documents)
                {
                    reader.IsStaticCalibrationModeDone = isStaticCalibrationModeDone;
                }
                this.isStaticCalibrationModeDone = isStaticCalibrationModeDone;
                // SetResult comes after every write, so code resuming after the await sees the new
                // values.
                tcs.SetResult(isStaticCalibrationModeDone);
            })
            {
                IsBackground = true
            }.Start();

            await tcs.Task;
        }

        private Dictionary<string, string> BuildSettingsReport(BSSystemParameters systemParams, BSCameraParameters cameraParams)
        {
            // The micrometre values are divided by 1000 to give mm. Example: an AcqInterval_um of
            // 500 is shown as 0.5.
            return new Dictionary<string, string>() {
                    { Resources.ACQINT_INFOLBL, string.Format(Constants.INFO_VALUE_FORMAT, systemParams.AcqInterval_um / 1000.0) },
                    { Resources.ENCRES_INFOLBL, string.Format(Constants.INFO_VALUE_FORMAT, systemParams.EncoderResolution_um / 1000.0) },
                    { Constants.EXPO_INFOLBL, string.Format(Constants.ASSIGN_VALUE_FORMAT, systemParams.Exposure_us) },
                    { Resources.DECTIMEOUT_INFOLBL, string.Format(Constants.ASSIGN_VALUE_FORMAT, systemParams.GetDecoderTimeout_ms(cameraParams.DecoderImageOverlap.GetValueOrDefault())) },
                    { Resources.FOV_INFOLBL, string.Format(Constants.ASSIGN_VALUE_FORMAT, systemParams.FoVHeight_px) },
                    { Resources.ENCTICK_INFOLBL, string.Format(Constants.ASSIGN_VALUE_FORMAT, (int)EncoderUtilities.ConvertMmToEncoderTicks(systemParams.EncoderResolution_mm)) },
                    { Constants.IMGHEIGHT_INFOLBL, string.Format(Constants.ASSIGN_VALUE_FORMAT, (int)Math.Round(systemParams.FoVHeight_px/systemParams.OpticalResolution_dpmm)) }
                };
        }

        private async Task SaveSettingsAsync(bool backUp = false, bool reportSuccess = false)
        {
            // In backup mode the operation only refreshes each reader's cached calibration values.
            // Otherwise it toggles the input lines twice with QUICK_ACTION_DELAY between the two
            // toggles.
            bool operationSuccess = await TryOperationWithTimeout(
                preOperation: (deviceId) =>
                {
                    // The bar is found by the name TryOperationWithTimeout gave it:
                    // PROGRESSBAR_ELEMENT plus the device index.
                    ProgressBar progressBar = (ProgressBar)ProgressPanel.Controls[$"{Resources.PROGRESSBAR_ELEMENT}{deviceId}"];
                    progressBar.Value = 0;
                    rightMostAnchoringPanel.Invoke((MethodInvoker)(() => rightMostAnchoringPanel.Refresh()));
                    progressBar.Refresh();
                },
                postOperation: (deviceId) =>
                {
                    ProgressBar progressBar = (ProgressBar)ProgressPanel.Controls[$"{Resources.PROGRESSBAR_ELEMENT}{deviceId}"];
                    progressBar.Value = 100;
                    progressBar.Refresh();
                },
                async (deviceId) =>
                {
                    if (backUp)
                    {
                        CalibrationValueCache[Documents[deviceId].DeviceName] = Documents[deviceId].GetCalibrationValues();
                        return true;
                    }
                    await Documents[deviceId].ToggleInputLines();
                    await Task.Delay(Constants.QUICK_ACTION_DELAY);
                    await Documents[deviceId].ToggleInputLines();
                    return true;
                },
                TimeSpan.FromMilliseconds(Constants.INPUT_LINE_TOGGLE_TIMEOUT));


            // A success message appears only when asked for, while a failure or timeout always
            // shows the error box.
            if (operationSuccess)
            {
                if (reportSuccess)
                {
                    MessageBox.Show($"{Resources.INPUT_LINE_TOGGLE_SUCCESS}{Environment.NewLine}{Resources.INPUT_LINE_TOGGLE_INTEREACT}");
                }
            }
            else
            {
                MessageBox.Show($"{Resources.INPUT_LINE_TOGGLE_FAILURE}" +
                    $"{Environment.NewLine}{Resources.INPUT_LINE_TOGGLE_RIS}",
                    Resources.MSG_HEADER_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Gives each device a progress bar in ProgressPanel, runs the operation on all
        /// devices at once and returns true when every one succeeds before the timeout.
        /// </summary>
        private async Task<bool> TryOperationWithTimeout(Action<int> preOperation, Action<int> postOperation, Func<int, Task<bool>> operation, TimeSpan timeout)
        {
            // The bars from any earlier run are removed. New ones are named with the device index
            // so the pre and post callbacks can find them.
            ProgressPanel.Controls.Clear();
            for (int i = 0; i < Documents.Count; i++)
                ProgressPanel.Controls.Add(new ProgressBar { Name = Resources.PROGRESSBAR_ELEMENT + i, Size = new System.Drawing.Size(220, 10) });
            // Every device's operation starts at once. Each one's preOperation runs before that
            // operation's first await.
            Task<bool[]> all = Task.WhenAll(Enumerable.Range(0, Documents.Count).Select(async i =>
            {
                preOperation(i);
                bool ok = await operation(i);
                postOperation(i);
                return ok;
            }));
            // The result is false if the timeout finishes first, if any operation faults, or if
            // any returns false. The timeout does not stop operations that are still running. With
            // no documents, WhenAll completes at once and All over an empty array is true.
            return await Task.WhenAny(all, Task.Delay(timeout)) == all && all.Status == TaskStatus.RanToCompletion && all.Result.All(ok => ok);
        }

        private void SetStaticInProgress()
        {
            ApplicationState = AppState.StaticInProgress;
        }

        private void SetDynamicInProgress()
        {
            ApplicationState = AppState.DynamicInProgress;
        }

        private void RunTrainingSettingsWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            WaitingDialog dialog = (WaitingDialog)e.Argument;
            // The WaitingDialog must contain a ProgressBar named PROGRESSBAR_ELEMENT.
            ProgressBar progressBar = (ProgressBar)dialog.Controls[Resources.PROGRESSBAR_ELEMENT];
            UiContext.Post(o => progressBar.Style = ProgressBarStyle.Continuous, null);
            worker.ReportProgress(0, e.Argument);
            for (int i = 0; i < Documents.Count; i++)
            {
                // Progress is reported before each reader is updated, with a step of 100 / Count
                // in integer division. Example: 3 readers give 33, 66 and 99.
                worker.ReportProgress((i + 1) * (100 / Documents.Count), e.Argument);
                Documents[i].ApplyTrainingSettings();
            }
            // RetryCount is passed back unchanged, together with the dialog that OnWorkerCompleted
            // closes.
            e.Result = new Tuple<int, WaitingDialog>(RetryCount, dialog);
        }

        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ((Tuple<int, WaitingDialog>)e.Result).Item2.Close();
        }

        private void OnWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            WaitingDialog dialog;
            // The training work reports the dialog itself, while the reader-settings work reports
            // its (dialog, parameters) tuple.
            if (e.UserState.GetType() == typeof(WaitingDialog))
            {
                dialog = (WaitingDialog)e.UserState;
            }
            else
            {
                dialog = ((Tuple<WaitingDialog, BSSystemParameters>)e.UserState).Item1;
            }
            ((ProgressBar)dialog.Controls[Resources.PROGRESSBAR_ELEMENT]).Value = e.ProgressPercentage;
        }

        private void RunReaderSettingsWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            Tuple<WaitingDialog, BSSystemParameters> argument = (Tuple<WaitingDialog, BSSystemParameters>)e.Argument;
            WaitingDialog dialog = argument.Item1;
            BSSystemParameters systemParams = argument.Item2;
            ProgressBar progressBar = (ProgressBar)dialog.Controls[Resources.PROGRESSBAR_ELEMENT];
            UiContext.Post(o => progressBar.Style = ProgressBarStyle.Continuous, null);
            worker.ReportProgress(0, e.Argument);
            int step = 0;
            foreach (DeviceDocument reader in Documents)
            {
                // The step is reported before each reader and counts from zero. Example: 4 readers
                // give 0, 25, 50 and 75.
                worker.ReportProgress(step++ * (100 / Documents.Count), e.Argument);
                reader.Camera.ResetInputLines();
                // The retries each reader needs are added to the shared RetryCount field, and that
                // total is returned in e.Result.
                RetryCount += reader.ApplyFinalizedReaderSettings(systemParams, installationParameters);
            }
            e.Result = new Tuple<int, WaitingDialog>(RetryCount, dialog);
        }

        private EncoderUtilities.EncoderResolution GetResolutionForDocuments()
        {
            // The smallest usable FoV height and the highest dpmm across all calibrators are
            // passed on to the encoder-setting lookup.
            return GetNearestEncoderResolution(Calibrators.Min(DelegateCache.Instance.GetUsableFovHeight), Calibrators.Max(DelegateCache.Instance.GetCalibrationDpmm));
        }

        private EncoderUtilities.EncoderResolution GetNearestEncoderResolution(int fovSpan_px, double resolution_dpmm)
        {
            // A resolution set in the installation parameters, meaning any value other than the
            // default, takes precedence over the computed one.
            if (installationParameters.EncoderResolution != default(EncoderUtilities.EncoderResolution))
            {
                return installationParameters.EncoderResolution;
            }
            return EncoderUtilities.GetNearestLargerEncoderTickSetting(fovSpan_px, resolution_dpmm);
        }

        private bool CanStartCalibration()
        {
            // Calibration needs a positive belt speed, a positive max code length and at least one
            // document. Only then is any calibrator checked for readiness.
            if (installationParameters.BeltSpeed_mps > 0 && installationParameters.MaxCodeLength_mm > 0 && Documents.Any())
            {
                return Calibrators.Any(c => c.IsReady);
            }
            return false;
        }

        private void OnToggleInputLinesClicked(object sender, EventArgs e)
        {
            // The call is not awaited, so the handler returns before the toggling finishes. The
            // success message is requested for this path.
            SaveSettingsAsync(false, true);
        }
    }
}
