using BottomScanCalibrator;
using System.Collections.Generic;
using System.Linq;

namespace BottomScanSetupTool
{
    /// <summary>
    /// Stores the result of multiple calibrator objects.
    /// </summary>
    public class SystemResult
    {
        private List<BSCalibratorResult> individualCameraResults;
        private BSCalibratorSystemResult overallResult;

        /// <summary>
        /// Gets or sets results for individual calibrators.
        /// </summary>
        public List<BSCalibratorResult> IndividualCameraResults
        {
            get { return individualCameraResults; }
            set { individualCameraResults = value; }
        }

        /// <summary>
        /// Gets or sets the overall system result.
        /// </summary>
        public BSCalibratorSystemResult OverallResult
        {
            get { return overallResult; }
            set { overallResult = value; }
        }

        public SystemResult()
        {
        }

        /// <summary>
        /// Each document's calibrator must already hold a result; the per-camera list keeps
        /// document order.
        /// </summary>
        public SystemResult(List<DeviceDocument> deviceDocuments)
        {
            IndividualCameraResults = deviceDocuments.Select(doc => doc.Calibrator.GetCalibratorResult()).ToList();
            // Both flags are true only when every camera agrees, and TrueForAll gives true for an
            // empty list, so no cameras reports manual rolls and a custom ROI.
            OverallResult = new BSCalibratorSystemResult(IndividualCameraResults)
            {
                IsManualRollSet = deviceDocuments.TrueForAll(dd => dd.UsingManualGap),
                IsCustomRoiEnabled = deviceDocuments.TrueForAll(dd => dd.Roi.Visible)
            };
        }
    }
}
