/*
 * Runs calibration, stitching training and gap measurement on thread-pool tasks, each raced
 * against a delay so the UI caller gets a result without waiting indefinitely. Each method returns
 * an Exception describing a timeout, a fault or a failed tool, or null on success. On success each
 * method refreshes its results, by posting to the captured sync context or by calling the update
 * directly.
 */
using System;
using System.Data.SqlTypes;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace BottomScanSetupTool
{
    public partial class DeviceDocument : UserControl
    {
        private async Task<Exception> CalibrateWithTimeout()
        {
            // Without an image nothing runs, and null is returned exactly as on success.
            if (display.Image == null)
            {
                return null;
            }

            Calibrator.EulerOrder = "EulerOrder";

            var delayTask = Task.Delay(BottomScanCalibrator.BSConstants.DefaultPerspectiveToolTimeout_ms);

            var calibrationTask = Task.Run(() => RunCalibration());

            // WhenAny only tells which task finished first; on timeout the calibration task is not
            // cancelled and keeps running.
            if (await Task.WhenAny(calibrationTask, delayTask) == delayTask)
            {
                return new TimeoutException("Calibration timeout.");
            }

            if (calibrationTask.IsFaulted && calibrationTask.Exception != null)
            {
                // Task.Exception is an AggregateException wrapping the fault raised inside
                // RunCalibration.
                return calibrationTask.Exception;
            }

            // Post queues the refresh on the captured context instead of running it on the current
            // thread.
            syncContext.Post(RefreshPerspectiveResults, null);

            return null;
        }

        private async Task<Exception> TrainStitchingWithTimeout()
        {
            var delayTask = Task.Delay(15000);

            var trainTask = Task.Run(() => RunStitchingCalibration());

            if (await Task.WhenAny(trainTask, delayTask) == delayTask)
            {
                return new TimeoutException("Training timeout.");
            }

            if (trainTask.IsFaulted && trainTask.Exception != null)
            {
                return trainTask.Exception;
            }

            UpdateTrainResults(Calibrator.IsReady);

            return null;
        }

        private async Task<Exception> CalculateGapWithTimeout()
        {
            // A manual gap skips the roll tool entirely and counts as success after a refresh.
            if (UsingManualGap)
            {
                RefreshOnUiThread();
                return null;
            }

            if (display.Image == null)
            {
                return null;
            }

            bool rollPassed = false;

            var delayTask = Task.Delay(15000);

            var toolTask = Task.Run(() =>
            {
                // The ROI is passed only while visible; otherwise the tool gets null.
                rollPassed = Calibrator.RunRollTool(
                    (Cognex.VisionPro.CogImage8Grey)this.display.Image,
                    Roi.Visible ? Roi : null
                );
                return rollPassed;
            });

            if (await Task.WhenAny(toolTask, delayTask) == delayTask)
            {
                return new TimeoutException("CalctulateGap timeout.");
            }

            if (toolTask.IsFaulted && toolTask.Exception != null)
            {
                return toolTask.Exception;
            }

            // Reached only when the tool finished in time without faulting, so false here is the
            // tool's own result.
            if (!rollPassed)
            {
                return new Exception("No image acquired, gap=0");
            }

            syncContext.Post(RefreshRollResults, null);

            return null;
        }
    }
}
