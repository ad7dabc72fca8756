using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanSetupTool.Properties;
namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
		private async Task TrainCamerasAsync()
		{
			MainForm mainForm = this;
			// If no document has a stitcher result, the user is sent back to train first and the
			// review dialog never opens.
			if (mainForm.Documents.All(DelegateCache.Instance.HasNoStitcherResult))
			{
				string text4 = Resources.TrainAllCamsFirst;
				MessageBox.Show(text4);
				return;
			}
			using (TrainingResultsView trainingResultsView = new TrainingResultsView(mainForm.Documents))
			{
				trainingResultsView.ShowDialog();
				TrainingDialogResult trainingDialogResult = trainingResultsView.TrainingDialogResult;
				switch (trainingDialogResult)
				{
				case TrainingDialogResult.ApplyOptimizedAndRuntime:
				{
					// Aggregate starts at true, so with no documents this yields true.
					bool allTrainersReady = mainForm.Documents.Aggregate(true, DelegateCache.Instance.AndTrainerReadyChecked);
					if (allTrainersReady)
					{
						string text = Resources.OptimizedAdjustmentsAreAboveRecommendedRange;
						MessageBox.Show(text);
					}
					else
					{
						string text2 = Resources.OptimizedAdjustmentsIgnored;
						MessageBox.Show(text2);
					}
					// Every camera must finish applying its settings before results are gathered;
					// a failure on any camera propagates here and skips the post-dynamic dialog.
					await Task.WhenAll(mainForm.Documents.Select(DelegateCache.Instance.ApplyCameraSettings));
					int sendScansCamCount = (int)mainForm.GetResolutionForDocuments();
					List<BSDmccManagerResultSet> sendScansResults = mainForm.Documents.Select(DelegateCache.Instance.GetDmccResultSet).ToList();
					// The running flag passed on is true only when every trainer was ready and a
					// scan is running.
					mainForm.SettingsDialog.PopulatePostDynamicCommands(allTrainersReady && mainForm.IsScanRunning, sendScansCamCount, sendScansResults);
					mainForm.SettingsDialog.ShowDialog(AppStep.PostDynamic);
					await mainForm.SaveCurrentTrainingAsync();
					break;
				}
				case TrainingDialogResult.ApplyOptimizedAndContinueTraining:
				{
					// This branch only shows a message; no settings are sent to the cameras.
					if (mainForm.Documents.Aggregate(true, DelegateCache.Instance.AndTrainerReady))
					{
						string text3 = Resources.OptimizedAdjustmentsAreBelowMinimumRange;
						MessageBox.Show(text3);
					}
					else
					{
						string text5 = Resources.OptimizedAdjustmentsIgnored;
						MessageBox.Show(text5);
					}
					break;
				}
				case TrainingDialogResult.IgnoreOptimizedApplyRuntime:
				{
					// Here the running flag is passed without the trainer-readiness check used in
					// the first branch.
					await Task.WhenAll(mainForm.Documents.Select(DelegateCache.Instance.ApplyCameraSettingsAsync));
					List<BSDmccManagerResultSet> results = mainForm.Documents.Select(DelegateCache.Instance.GetDmccResults).ToList();
					mainForm.SettingsDialog.PopulatePostDynamicCommands(mainForm.IsScanRunning, (int)mainForm.GetResolutionForDocuments(), results);
					mainForm.SettingsDialog.ShowDialog(AppStep.PostDynamic);
					await mainForm.SaveCurrentTrainingAsync();
					break;
				}
				}
			}
		}

		private async Task SaveCurrentTrainingAsync()
		{
			MainForm mainForm = this;
			// Static calibration mode is left before saving so the saved settings are not taken
			// while it is on.
			await mainForm.SetStaticCalibrationModeAsync(false);
			// The save is awaited, so the state change and the exit button below follow its end.
			await mainForm.SaveSettingsAsync(true, false);
			mainForm.ApplicationState = BottomScanCalibrator.BSConstants.AppState.NothingInProgress;
			mainForm.ExitButton.Enabled = true;
		}

		private async void OpenOutputFolderInBackground()
		{
			MainForm mainForm = this;
			// The folder is opened only when a status text is present; Task.Run keeps process
			// start off the UI thread.
			if (!string.IsNullOrEmpty(mainForm.StatusText))
			{
				await Task.Run(new Func<Process>(mainForm.OpenOutputFolder));
			}
		}

        private sealed class StatusLoadContext
        {
            public MainForm OwnerForm;
            public string SetupKey;
            public WaitingDialog Dialog;

            /// <summary>
            /// Runs on a worker thread; the outcome is shown, and the dialog closed, on the UI thread.
            /// </summary>
            internal StaticSetupStatus LoadSetupStatus()
            {
                StaticSetupStatus status = OwnerForm.ApplyCalibrationToDevices(SetupKey);
                OwnerForm.BeginInvoke((Action)(() => Dialog.ShowSuccessMessage(status, OwnerForm.Documents)));
                return status;
            }
        }

        private sealed class CalibrationClosure
        {
            public MainForm Owner;
            public BSSystemParameters SystemParameters;

            internal bool CalculateDocumentCameraParams(DeviceDocument document)
            {
                return document.CalculateCameraParams(SystemParameters, Owner.installationParameters.MaxCodeLength_mm);
            }

            internal List<CalibrationCheck> InspectCameraPerformance(KeyValuePair<string, BSCameraParameters> readerParameters)
            {
                return PerformanceInspector.InspectPerformance(SystemParameters, readerParameters.Value);
            }
        }

        private sealed class BackupContext
        {
            public MainForm form;

            public string backupPath;

            internal bool BackupDevice(DeviceDocument doc)
			{
				return doc.BackupCamera(form.DataFolderPath, backupPath);
			}
        }

        private sealed class ExposureState
        {
            public int expectedExposure;

            internal bool IsExposureChanged(int validateExposure)
			{
				return validateExposure != expectedExposure;
			}
        }

        private sealed class GainState
        {
            public double referenceGain;

            internal bool IsGainOutOfRange(double validateGain)
			{
				// Gains count as out of range only when they differ by more than 0.02; for example
				// 1.00 against 1.03 is out, 1.00 against 1.02 is not.
				return Math.Abs(validateGain - referenceGain) > 0.02;
			}
        }
    }
}
