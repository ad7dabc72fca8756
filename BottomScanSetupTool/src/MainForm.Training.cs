/*
 * Runs the camera training step: it refuses to start unless at least one document has a stitcher
 * result, then shows the training results dialog and acts on the user's choice. Two of the three
 * choices apply camera settings to all documents at once, collect their DMCC result sets, feed
 * them to the post-dynamic settings dialog and save the training. The nested sealed classes hold
 * the state that per-document or per-reader callbacks need, so their methods can be passed as
 * delegates.
 */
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
			// With no documents, All is true, so the message also appears and training does not
			// start.
			if (Documents.All(DelegateCache.Instance.HasNoStitcherResult))
			{
				MessageBox.Show(Resources.TrainAllCamsFirst);
				return;
			}
			using (TrainingResultsView trainingResultsView = new TrainingResultsView(Documents))
			{
				trainingResultsView.ShowDialog();
				switch (trainingResultsView.TrainingDialogResult)
				{
				case TrainingDialogResult.ApplyOptimizedAndRuntime:
				{
					// The readiness result is kept because it decides both the message and the
					// encoder warning flag below.
					bool allTrainersReady = Documents.Aggregate(true, DelegateCache.Instance.AndTrainerReady);
					if (allTrainersReady)
					{
						MessageBox.Show(Resources.OptimizedAdjustmentsAreAboveRecommendedRange);
					}
					else
					{
						MessageBox.Show(Resources.OptimizedAdjustmentsIgnored);
					}
					// Settings are applied to every document concurrently, and the next steps wait
					// until all of them finish.
					await Task.WhenAll(Documents.Select(DelegateCache.Instance.ApplyCameraSettingsAsync));
					// The cast drops any fractional part of the resolution, so 12.9 becomes 12.
					int encoderTicks = (int)GetResolutionForDocuments();
					List<BSDmccManagerResultSet> resultSets = Documents.Select(DelegateCache.Instance.GetDmccResultSet).ToList();
					// The encoder warning is asked for only when every trainer was ready and the
					// grab failed.
					SettingsDialog.PopulatePostDynamicCommands(allTrainersReady && GrabFailed, encoderTicks, resultSets);
					SettingsDialog.ShowDialog(AppStep.PostDynamic);
					await SaveCurrentTrainingAsync();
					break;
				}
				case TrainingDialogResult.ApplyOptimizedAndContinueTraining:
				{
					// This branch shows a message only; it applies nothing, saves nothing and
					// leaves the application state as it is.
					if (Documents.Aggregate(true, DelegateCache.Instance.AndTrainerReady))
					{
						MessageBox.Show(Resources.OptimizedAdjustmentsAreBelowMinimumRange);
					}
					else
					{
						MessageBox.Show(Resources.OptimizedAdjustmentsIgnored);
					}
					break;
				}
				case TrainingDialogResult.IgnoreOptimizedApplyRuntime:
				{
					// Here GrabFailed is passed without the trainer-readiness check used in the
					// first branch.
					await Task.WhenAll(Documents.Select(DelegateCache.Instance.ApplyCameraSettingsAsync));
					List<BSDmccManagerResultSet> results = Documents.Select(DelegateCache.Instance.GetDmccResultSet).ToList();
					SettingsDialog.PopulatePostDynamicCommands(GrabFailed, (int)GetResolutionForDocuments(), results);
					SettingsDialog.ShowDialog(AppStep.PostDynamic);
					await SaveCurrentTrainingAsync();
					break;
				}
				}
			}
		}

		private async Task SaveCurrentTrainingAsync()
		{
			// Static calibration mode is turned off before the save, so the saved settings are
			// taken after the mode change.
			await SetStaticCalibrationModeAsync(false);
			// The save is awaited, so the state change and the exit button below follow its end.
			await SaveSettingsAsync(true, false);
			ApplicationState = BottomScanCalibrator.BSConstants.AppState.NothingInProgress;
			ExitButton.Enabled = true;
		}

		private async void OpenOutputFolderInBackground()
		{
			// Without a report path there is nothing to open, so no background work is started.
			if (!string.IsNullOrEmpty(ReportFilePath))
			{
				// Task.Run keeps the folder opening off the UI thread.
				await Task.Run(new Func<Process>(OpenOutputFolder));
			}
		}

        private sealed class StatusLoadContext
        {
            public MainForm OwnerForm;
            public string MacAddresses;
            public WaitingDialog Dialog;

            /// <summary>
            /// Runs on a worker thread; the outcome is shown, and the dialog closed, on the UI thread.
            /// </summary>
            internal StaticSetupStatus LoadSetupStatus()
            {
                // The calibration is applied on the calling worker thread.
                StaticSetupStatus status = OwnerForm.ApplyCalibrationToDevices(MacAddresses);
                // BeginInvoke only posts the work to the UI thread, so the status is returned
                // without waiting for the dialog to close.
                OwnerForm.BeginInvoke((Action)(() => Dialog.ShowResultAndClose(status, OwnerForm.Documents)));
                return status;
            }
        }

        private sealed class CalibrationClosure
        {
            public MainForm Owner;
            public BSSystemParameters SystemParameters;

            internal bool CalculateDocumentCameraParams(DeviceDocument document)
            {
                // Passes the same system parameters and the installation's maximum code length to
                // each document.
                return document.CalculateCameraParams(SystemParameters, Owner.installationParameters.MaxCodeLength_mm);
            }

            internal List<CalibrationCheck> InspectCameraPerformance(KeyValuePair<string, BSCameraParameters> readerParameters)
            {
                return PerformanceInspector.InspectPerformance(SystemParameters, readerParameters.Value);
            }
        }

        private sealed class BackupContext
        {
            public MainForm Owner;

            public string BackupFolderName;

            internal bool BackupDevice(DeviceDocument document)
			{
				// Each device is backed up under the shared data folder with the same backup
				// folder name.
				return document.BackupCamera(Owner.DataFolderPath, BackupFolderName);
			}
        }

        private sealed class ExposureState
        {
            public int expectedExposure;

            internal bool IsExposureChanged(int validateExposure)
			{
				// Any difference, even one unit, counts as a change.
				return validateExposure != expectedExposure;
			}
        }

        private sealed class GainState
        {
            public double referenceGain;

            internal bool IsGainOutOfRange(double validateGain)
			{
				// The check is an absolute tolerance: with reference 1.00, a gain of 1.01 is in
				// range and 1.05 is out.
				return Math.Abs(validateGain - referenceGain) > 0.02;
			}
        }
    }
}
