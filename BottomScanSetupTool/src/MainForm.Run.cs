/*
 * Runs the static calibration step from the run button. Shared system parameters are derived from
 * all calibrators, and per-camera parameters are computed for every document. The user confirms
 * them in a preview, then a background worker pushes them to the readers while a modal waiting
 * dialog blocks this handler. Afterwards it records the chosen encoder, gain and exposure, enters
 * static calibration mode, and either starts dynamic capture or offers a save. Report fields are
 * filled before the preview, so they keep the computed settings even if the user cancels there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        private async void OnRunClicked(object sender, EventArgs e)
        {
            var closure = new CalibrationClosure();
            closure.Owner = this;
            if (!CanStartCalibration())
            {
                MessageBox.Show(ResourceStrings.StringLookup.GetString(36670));
                return;
            }

            var firstDocument = Documents.First();
            // The smallest usable FOV height and the highest dpmm across calibrators choose the
            // encoder step, while the written optical resolution uses the average dpmm.
            int fovHeight = Calibrators.Min(DelegateCache.Instance.GetUsableFovHeight);
            double maxDpmm = Calibrators.Max(DelegateCache.Instance.GetCalibrationDpmm);
            double avgResolution = Calibrators.Average(DelegateCache.Instance.GetCalibrationDpmm);
            EncoderUtilities.EncoderResolution encoderResolution = GetNearestEncoderResolution(fovHeight, maxDpmm);
            var encoderStep_mm = EncoderUtilities.ConvertToMm(encoderResolution);

            // Acquisition interval and encoder resolution come from the same step in whole
            // micrometres; the cast truncates, so 0.0999 mm gives 99.9 and then 99.
            closure.SystemParameters = new BSSystemParameters
            {
                FoVHeight_px = fovHeight,
                OpticalResolution_dpmm = avgResolution,
                AcqInterval_um = (int)(encoderStep_mm * 1000d),
                EncoderResolution_um = (int)(encoderStep_mm * 1000d),
                Gain = CurrentGain,
                Exposure_us = CurrentExposure,
                BeltSpeed_mps = installationParameters.BeltSpeed_mps,
                DeviceType = firstDocument.DeviceType
            };

            // The distance left after each delay is counted in encoder steps, rounded half away
            // from zero. The on count is one step earlier and the off count one step later,
            // widening the window by a step at each end. Example: distance 500, on-delay 100,
            // EncoderResolution_mm 0.5 gives 800 steps, then 799.
            var triggerOnPeriod = Math.Round((installationParameters.MeasuredTriggerSourceDistance_mm - installationParameters.MasterTriggerOnDelay_mm) / closure.SystemParameters.EncoderResolution_mm, MidpointRounding.AwayFromZero) - 1d;
            var triggerOffPeriod = Math.Round((installationParameters.MeasuredTriggerSourceDistance_mm - installationParameters.MasterTriggerOffDelay_mm) / closure.SystemParameters.EncoderResolution_mm, MidpointRounding.AwayFromZero) + 1d;
            // Steps go back to millimetres, rounded and clamped at zero so a delay beyond the
            // distance cannot go negative; 799 × 0.5 = 399.5 becomes 400.
            closure.SystemParameters.TriggerStartDelay = (int)Math.Max(0d, Math.Round(triggerOnPeriod * closure.SystemParameters.EncoderResolution_mm, MidpointRounding.AwayFromZero));
            closure.SystemParameters.TriggerEndDelay = (int)Math.Max(0d, Math.Round(triggerOffPeriod * closure.SystemParameters.EncoderResolution_mm, MidpointRounding.AwayFromZero));

            // All stops at the first document that fails, so later documents are not calculated
            // and nothing is reported.
            if (!Documents.All(closure.CalculateDocumentCameraParams))
            {
                new ErrorDialog(ResourceStrings.StringLookup.GetString(36758), "", BSConstants.ErrorSeverity.Critical).ShowDialog();
                return;
            }

            // ToDictionary throws if two documents return the same device name.
            Dictionary<string, BSCameraParameters> individualCameraParameters = Documents.ToDictionary(DelegateCache.Instance.GetDeviceName, DelegateCache.Instance.GetCameraParameters);
            Dictionary<string, List<CalibrationCheck>> perReaderCalibrationChecks = individualCameraParameters.ToDictionary(DelegateCache.Instance.GetParameterKey, closure.InspectCameraPerformance);

            Report.StaticResult = anglesDisplay.SystemResult;
            Report.LegCorrections = anglesDisplay.GetLegCorrections().Split('|');
            Report.FinalSettings = BuildSettingsReport(closure.SystemParameters, firstDocument.Camera.Parameters);
            Report.PerReaderFinalSettings = individualCameraParameters;
            Report.CalibrationChecks = perReaderCalibrationChecks;
            Report.SystemParameters = closure.SystemParameters;

            using (var previewSettingsDialog = new PreviewSettingsDialog(closure.SystemParameters, individualCameraParameters, perReaderCalibrationChecks) { StartPosition = FormStartPosition.CenterParent })
            {
                // Cancelling returns here with the report already filled.
                if (previewSettingsDialog.ShowDialog() != DialogResult.OK) return;

                using (var waitingDialog = new WaitingDialog(ResourceStrings.StringLookup.GetString(36884), 60000))
                {
                    LoadWorker = new BackgroundWorker { WorkerReportsProgress = true };
                    LoadWorker.DoWork += RunReaderSettingsWork;
                    LoadWorker.ProgressChanged += OnWorkerProgressChanged;
                    LoadWorker.RunWorkerCompleted += OnWorkerCompleted;
                    // The worker is started before ShowDialog so the reader work runs while the
                    // modal dialog blocks this handler.
                    LoadWorker.RunWorkerAsync(new Tuple<WaitingDialog, BSSystemParameters>(waitingDialog, closure.SystemParameters));
                    waitingDialog.ShowDialog();

                    var resultSets = Documents.Select(DelegateCache.Instance.GetDmccResultSet).ToList();
                    SettingsDialog.PopulatePostStaticCommands(resultSets);
                    SettingsDialog.ShowDialog(AppStep.PostStatic);

                    // Any retry or any disconnected device only triggers a warning; the flow
                    // continues.
                    if (RetryCount != 0 || !Documents.All(DelegateCache.Instance.IsDeviceConnected))
                    {
                        MessageBox.Show(ResourceStrings.StringLookup.GetString(36928));
                    }

                    // Installation parameters are updated only after the settings were sent to the
                    // readers.
                    installationParameters.EncoderResolution = encoderResolution;
                    installationParameters.Gain = CurrentGain;
                    installationParameters.Exposure = CurrentExposure;
                    await SetStaticCalibrationModeAsync(true);

                    // Yes starts dynamic capture; No offers a save and then returns to the
                    // static-in-progress state.
                    if (MessageBox.Show(ResourceStrings.StringLookup.GetString(37184), ResourceStrings.StringLookup.GetString(37282), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        SetDynamicInProgress();
                        CaptureBothSides();
                    }
                    else
                    {
                        if (MessageBox.Show(ResourceStrings.StringLookup.GetString(37338), "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            await SaveSettingsAsync(false, false);
                        }
                        SetStaticInProgress();
                    }

                    // Exit is re-enabled only on this path, not on the earlier returns.
                    ExitButton.Enabled = true;
                }
            }
        }
    }
}
