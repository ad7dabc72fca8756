using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;
using Cognex.VisionPro;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    /// <summary>
    /// The one-line lambdas of MainForm, each created once.
    /// </summary>
    internal sealed class DelegateCache
    {
        internal static readonly DelegateCache Instance = new DelegateCache();

        // Runs the perspective tool once on a blank image, which loads the vision libraries and
        // checks their licence; the failure is returned, not thrown.
        internal readonly Func<Exception> RunPerspectiveToolSafely = () =>
        {
            try { new BSCalibrator(BSStaticConstants.DefaultDevice).RunPerspectiveTool(new CogImage8Grey(64, 64)); }
            catch (Exception e) { return e; }
            return null;
        };
        internal readonly Func<DeviceDocument, BSCalibrator> GetCalibrator = d => d.Calibrator;
        internal readonly Func<TabPage, Control> GetFirstTabControl = p => p.Controls[0];
        internal readonly Func<DeviceDocument, BSStoredCameraSettings> GetStoredCameraSettings = d => d.Camera.StoredSettings;
        internal readonly Func<string, string> AddPrefix = s => ResourceStrings.StringLookup.GetString(8456) + s;
        internal readonly Func<BSSystemInfoWrapper, bool> IsSystemInfoValid = s => s.SystemInfo != null;
        internal readonly Func<BSSystemInfoWrapper, string> GetMacAddressText = s => s.MacAddress.ToString();
        internal readonly Func<DeviceDocument, BSDmccManagerResultSet> GetDmccResultSet = d => d.GetManagerResults();
        internal readonly Func<DeviceDocument, bool> HasStaticRun = d => d.HasStaticBeenRun(), HasNoStitcherResult = d => d.StitcherCalibrationResult == null, IsDeviceConnected = d => d.IsConnected;
        // The span between the two gap lines, the rows a frame can use.
        internal readonly Func<BSCalibrator, int> GetUsableFovHeight = c => c.UsableFov[1] - c.UsableFov[0];
        internal readonly Func<BSCalibrator, double> GetCalibrationDpmm = c => c.DPMM;
        internal readonly Func<DeviceDocument, string> GetDeviceName = d => d.DeviceName;
        internal readonly Func<DeviceDocument, BSCameraParameters> GetCameraParameters = d => d.Camera.Parameters;
        internal readonly Func<KeyValuePair<string, BSCameraParameters>, string> GetParameterKey = p => p.Key;
        // Applies the optimized TransY on every document (no short cut) and tells whether all took it.
        internal readonly Func<bool, DeviceDocument, bool> AndTrainerReady = (r, d) => d.ApplyRecommendedTrainerSettings() & r;
        internal readonly Func<DeviceDocument, Task> ApplyCameraSettingsAsync = d => d.Camera.ApplyRuntimeSettings();
    }
}
