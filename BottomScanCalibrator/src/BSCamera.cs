/*
 * Wraps one Cognex DataMan camera reached over Ethernet, or a mock camera when no system info is
 * given, for bottom-scan calibration. Connect builds the DataManSystem, subscribes to its image,
 * result, keep-alive and disconnect events, and reloads the stitching parameters into Parameters.
 * From there, Parameters is edited locally and written back with SetStitchingParams. Most other
 * calls either send single DMCC commands directly or queue groups in Manager, which is rebuilt
 * whenever the DataManSystem property is set. StoreSettings captures format and image settings
 * that ApplyRuntimeSettings later restores, so it should run first. In mock mode most device calls
 * are skipped or return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using BottomScanCalibrator.Parameters;
using BottomScanCalibrator.Properties;
using BottomScanCalibrator.Resources;
using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Discovery;
using Cognex.VisionPro;

namespace BottomScanCalibrator
{
    /// <summary>
    /// One instance per camera. Set Direction before ApplyRuntimeSettings, because it chooses the
    /// image mirroring.
    /// </summary>
    public class BSCamera
    {
        /// <summary>
        /// Used only when Connect creates the DataManSystem for the first time, or again after
        /// CleanupConnection has cleared it.
        /// </summary>
        private readonly EthSystemConnector connector;
        /// <summary>
        /// A null value is what makes the camera a mock (IsMock). Otherwise it supplies the sensor
        /// type for the size lookup and the text of DeviceName.
        /// </summary>
        private readonly BSSystemInfoWrapper info;
        private CogImage8Grey image;
        private DataManSystem system;
        /// <summary>
        /// Read only by ApplyRuntimeSettingsCore: Upstream and Downstream each pick a mirror axis,
        /// and any other value leaves mirroring as it is.
        /// </summary>
        public BSDirection Direction;
        private PTPStatus _ptpStatus;

        /// <summary>
        /// Fixed at construction from the system type. GetCenteredFov and GetSettableFov clamp
        /// windows against these values.
        /// </summary>
        private readonly int _sensorWidth;
        private readonly int _sensorHeight;
        /// <summary>
        /// Only Connect assigns this, always to Connected. A mock therefore reports Disconnected
        /// until its first Connect and Connected afterwards.
        /// </summary>
        private ConnectionState _cachedMockConnectionState;
        private readonly BSStoredCameraSettings _storedSettings;
        private BSCameraParameters _parameters;

        /// <summary>
        /// Cached stitching-parameter JSON. For a mock it is the only store. For a real camera the
        /// StitchingParams getter overwrites it on every successful read.
        /// </summary>
        private string _script = "";

        private bool IsMock => info == null;

        public BSCamera(EthSystemConnector connector, BSSystemInfoWrapper info,
            BSStoredCameraSettings storedSettings = null)
        {
            // A default is created first, so StoredSettings is never null even when the caller
            // passes none.
            _storedSettings = new BSStoredCameraSettings();

            this.connector = connector;
            if (storedSettings != null)
            {
                _storedSettings = storedSettings;
            }

            this.info = info;
            // A mock has no system type, so its sensor size is looked up as the BarcodeReader
            // type.
            _sensorHeight = BSConstants.GetSensorHeight(IsMock ? JackdawResources.BarcodeReader : info?.SystemInfo.Type);

            _sensorWidth = BSConstants.GetSensorWidth(IsMock ? JackdawResources.BarcodeReader : info?.SystemInfo.Type);
        }

        /// <summary>
        /// The setter rebinds Manager to the new system. CleanupConnection's assignment of null
        /// therefore leaves a fresh Manager whose system is null.
        /// </summary>
        private DataManSystem DataManSystem
        {
            get => system;
            set
            {
                system = value;

                Manager = new BSDmccManager(value, this);
            }
        }

        public BSDmccManager Manager { get; private set; }

        private PTPStatus PtpStatusInternal
        {
            get => _ptpStatus;
            set => _ptpStatus = value;
        }

        public int SensorWidth => _sensorWidth;

        public int SensorHeight => _sensorHeight;

        /// <summary>
        /// A mock appends its hash code so that several mocks get distinct names. Backup also uses
        /// this name for its folder and zip file.
        /// </summary>
        public string DeviceName => IsMock ? $"{JackdawResources.MockCameraName}-{GetHashCode()}" : info.ToString();

        private ConnectionState State
        {
            get
            {
                if (IsMock)
                {
                    return _cachedMockConnectionState;
                }

                // A camera that was never connected, or was cleaned up, has no system and counts
                // as Disconnected.
                return DataManSystem?.State ?? ConnectionState.Disconnected;
            }
        }

        public BSStoredCameraSettings StoredSettings => _storedSettings;

        public CogImage8Grey Image
        {
            get => image;
            // Only OnImageArrived assigns this, so every frame from the camera raises
            // ImageUpdated.
            private set
            {
                image = value;
                OnImageUpdated();
            }
        }

        public BSCameraParameters Parameters
        {
            get => _parameters;
            set => _parameters = value;
        }

        public bool IsConnected => State == ConnectionState.Connected;

        /// <summary>
        /// On a real camera each get sends a binary read command and decodes the reply as UTF-8.
        /// </summary>
        public string StitchingParams
        {
            get
            {
                if (IsMock)
                {
                    return _script;
                }

                try
                {
                    using (var reader = new StreamReader(DataManSystem
                        .SendCommandWithExpectedBinaryResult(JackdawResources.ReadStitchingParameters).BinaryData,
                        Encoding.UTF8))
                    {
                        _script = reader.ReadToEnd();
                    }
                }
                catch
                {
                    // ignored
                }

                return _script;
            }
            // A null value is ignored, so _script is never null. On a real camera a value set here
            // is replaced by the device's copy at the next get.
            set
            {
                if (value != null)
                {
                    _script = value;
                }
            }
        }

        /// <summary>
        /// Nothing is cached here. A mock camera, or any failure of the read or decode, yields an
        /// empty string.
        /// </summary>
        public string DecoderScript
        {
            get
            {
                if (IsMock)
                {
                    return "";
                }

                try
                {
                    using (var read = new StreamReader(
                        DataManSystem.SendCommandWithExpectedBinaryResult(JackdawResources.ScriptRead)
                            .BinaryData, Encoding.UTF8))
                    {
                        return read.ReadToEnd();
                    }
                }
                catch
                {
                    return "";
                }
            }
        }

        public event EventHandler ImageUpdated;

        /// <summary>
        /// Becomes false again after RemoveSubscriptions, which strips every ImageUpdated handler.
        /// </summary>
        public bool MrsImageReceivedEventSubscribed => ImageUpdated != null;

        protected virtual void OnImageUpdated()
        {
            ImageUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// OnDisconnected should be subscribed to the system disconnected event
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Subscribers are notified before CleanupConnection runs. After that, this camera's own
        /// events have no handlers, so subscribers must attach again after a reconnect.
        /// </summary>
        protected virtual void OnDisconnected(object sender, EventArgs args)
        {
            Console.WriteLine("CAMERA DISCONNECTED");

            Disconnected?.Invoke(this, EventArgs.Empty);

            CleanupConnection();
        }

        /// <summary>
        /// InternalOnXmlResultArrived should be subscribed to the system XmlResultArrived event
        /// </summary>
        public event XmlResultArrivedHandler XmlResultArrived;

        /// <summary>
        /// Re-raises the system's result with this camera, not the DataManSystem, as the sender.
        /// </summary>
        protected virtual void InternalOnXmlResultArrived(object sender, XmlResultArrivedEventArgs args)
        {
            XmlResultArrived?.Invoke(this, args);
        }

        /// <summary>
        /// A mock only marks itself connected and creates a Manager. Every call, on a live link
        /// too, ends in RefreshCameraParams, so each getter or setter that calls Connect also
        /// re-reads the stitching parameters from the camera.
        /// </summary>
        public void Connect()
        {
            if (IsMock)
            {
                _cachedMockConnectionState = ConnectionState.Connected;
                if (Manager == null)
                {
                    Manager = new BSDmccManager(null, this);
                }
            }
            else
            {
                if (DataManSystem == null)
                {
                    // The system object is kept across calls. Only CleanupConnection drops it, so
                    // a later Connect builds a new one.
                    DataManSystem = new DataManSystem(connector)
                    {
                        DefaultTimeout = 5000
                    };
                }

                // Handlers are attached only when not already connected or connecting, so repeated
                // Connect calls on a live link do not subscribe twice. Those of a failed attempt on
                // the same system are detached first.
                if (State != ConnectionState.Connected && State != ConnectionState.Connecting)
                {
                    DataManSystem.ImageArrived -= OnImageArrived;
                    DataManSystem.XmlResultArrived -= OnSystemXmlResultArrived;
                    DataManSystem.KeepAliveResponseMissed -= OnKeepAliveResponseMissed;
                    DataManSystem.SystemDisconnected -= OnDisconnected;
                    DataManSystem.ImageArrived += OnImageArrived;
                    DataManSystem.XmlResultArrived += OnSystemXmlResultArrived;
                    // The system is asked for XML read results and images; these arrive through
                    // the handlers attached just before.
                    DataManSystem.SetResultTypes(ResultTypes.ReadXml | ResultTypes.Image);
                    DataManSystem.SetKeepAliveOptions(true, 1000, 1000);
                    DataManSystem.KeepAliveResponseMissed += OnKeepAliveResponseMissed;
                    DataManSystem.SystemDisconnected += OnDisconnected;
                    DataManSystem.Connect(4000);
                }
            }

            RefreshCameraParams();
        }

        /// <summary>
        /// Returns false after showing a message box if the command fails. An
        /// InvalidCommandException gets reconnection advice, and any other exception gets a generic
        /// message. A mock always returns true.
        /// </summary>
        public bool EnableCoreBoost()
        {
            if (IsMock)
            {
                return true;
            }

            try
            {
                DataManSystem.SendCommand("{SET(1900,1)}");
            }
            catch (InvalidCommandException)
            {
                MessageBox.Show(
                    @"This camera could not be updated. Try unplugging and reconnecting your Ethernet cable, then selecting the camera again from the Live View menu" +
                    DeviceName);
                return false;
            }
            catch (Exception)
            {
                MessageBox.Show(@"Could not set CoreBoost parameters" + DeviceName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends 46 commands in order. The 14 fixed ones come first, then four for each loop value.
        /// Each send is caught separately, so one failure does not stop the rest.
        /// </summary>
        public void ResetInputLines()
        {
            List<string> commandList = new List<string>
            {
                "{SET(2011,0)}",
                "{SET(2012,0)}",
                "{SET(2013,0)}",
                "{SET(2014,0)}",
                "{SET(2061,0)}",
                "{SET(2062,0)}",
                "{SET(2063,0)}",
                "{SET(2064,0)}",
                "{SET(2071,0)}",
                "{SET(2072,0)}",
                "{SET(2073,0)}",
                "{SET(2074,0)}",
                "{SET(2081,0)}",
                "{SET(2082,0)}"
            };

            // The values 0 to 10 except 3, 5 and 6 leave eight passes of four commands each.
            // Because 10 is the last value sent, the trigger input and parameters 2012 to 2014 end
            // at 10 when every send succeeds.
            for (var i = 0; i < 11; i++)
            {
                if (i == 3 || i == 5 || i == 6)
                {
                    continue;
                }

                commandList.Add($"{{SET({BSConstants.TriggerInput},{i})}}");
                commandList.Add($"{{SET(2012,{i})}}");
                commandList.Add($"{{SET(2013,{i})}}");
                commandList.Add($"{{SET(2014,{i})}}");
            }

            var failed = new List<string>();
            foreach (var command in commandList)
            {
                try
                {
                    DataManSystem.SendCommand(command);
                }
                catch
                {
                    failed.Add(command);
                }
            }
        }

        /// <summary>
        /// A missed keep-alive is acted on only once State already reports Disconnected. In any
        /// other state the event is ignored.
        /// </summary>
        private void OnKeepAliveResponseMissed(object sender, EventArgs args)
        {
            if (State != ConnectionState.Disconnected)
            {
                return;
            }

            OnDisconnected(sender, args);
        }

        /// <summary>
        /// Writes the device backup and configuration into a per-device folder and zips that folder
        /// beside it. The loose folder is then removed. Example: with an empty folder name the zip
        /// lands at backupPath/&lt;DeviceName&gt;_BACKUP.zip.
        /// </summary>
        public void Backup(string backupPath, string backupFolderName)
        {
            if (IsMock)
            {
                return;
            }

            var folder = !string.IsNullOrEmpty(backupFolderName)
                ? Path.Combine(backupPath, backupFolderName)
                : backupPath;

            var deviceFolder = Path.Combine(folder, DeviceName);

            Directory.CreateDirectory(deviceFolder);
            var oldBackups = new DirectoryInfo(deviceFolder);

            // Only files are deleted here, not subfolders, so leftovers from an earlier run do not
            // end up in the new zip.
            oldBackups.EnumerateFiles().ToList().ForEach(fileInfo => fileInfo.Delete());

            DataManSystem.Backup(Path.Combine(deviceFolder, @"backup_image_files.dmsave"));
            DataManSystem.GetConfig(Path.Combine(deviceFolder, @"CameraConfig.dcfg"));

            var zipPath = Path.Combine(folder, $@"{DeviceName}_BACKUP.zip");

            // ZipFile.CreateFromDirectory throws if the destination already exists, so an older
            // zip is removed first.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }

            //files must be stored and compressed after the directory is finished writing to disk
            ZipFile.CreateFromDirectory(deviceFolder, zipPath);

            if (File.GetAttributes(deviceFolder).HasFlag(FileAttributes.Directory))
            {
                Directory.Delete(deviceFolder, true);
            }
        }

        /// <summary>
        /// A mock returns "0001". Any failure returns "TEST CAMERA " followed by DeviceName, so
        /// callers get a string either way.
        /// </summary>
        public string GetSerialNumber()
        {
            var serial = @"0001";

            if (IsMock)
            {
                return serial;
            }

            try
            {
                serial = DataManSystem.SendCommand("{GET(600)}").PayLoad;
            }
            catch (Exception)
            {
                serial = @"TEST CAMERA " + DeviceName;
            }

            return serial;
        }

        /// <summary>
        /// NoChange and a mock send nothing. Otherwise the trigger input is set to 6 for On and 0
        /// for Off.
        /// </summary>
        private void SetTrigger(Status status)
        {
            if (IsMock || status == Status.NoChange)
            {
                return;
            }
            DataManSystem.SendCommand("{SET(" + BSConstants.TriggerInput + "," + (status == Status.On ? "6" : "0") + ")}");
        }

        public void TriggerOn()
        {
            SetTrigger(Status.On);
        }

        public void TriggerOff()
        {
            SetTrigger(Status.Off);
        }

        /// <summary>
        /// Centres a window of fovHeight rows on the midpoint of usableFov[0] and usableFov[1],
        /// shifted back inside the sensor where needed. Columns usableFov[2] and usableFov[3] pass
        /// through unchanged. Result order is top, bottom, left, right.
        /// </summary>
        private List<double> GetCenteredFov(int fovHeight, List<int> usableFov)
        {
            double center = (usableFov[0] + usableFov[1]) / 2.0;
            // fovHeight / 2 is integer division, so a height of 401 uses 200. Example with
            // SensorHeight 1200 and fovHeight 400: rows 1000 to 1180 give centre 1090, which is
            // above 1000, so the window becomes 800 to 1200.
            if (center < fovHeight / 2)
            {
                return new List<double> { 0, fovHeight, usableFov[2], usableFov[3] };
            }

            if (center > SensorHeight - fovHeight / 2)
            {
                return new List<double> { SensorHeight - fovHeight, SensorHeight, usableFov[2], usableFov[3] };
            }

            return new List<double> { center - fovHeight / 2, center + fovHeight / 2, usableFov[2], usableFov[3] };
        }

        /// <summary>
        /// Reorders to left, right, top, bottom, and rounds each value to a multiple of 4.
        /// Math.Round uses banker's rounding: 802 becomes 800 and 806 becomes 808. The clamps can
        /// break the multiple of 4; a bottom of 1200 on a 1200-row sensor becomes 1199.
        /// </summary>
        public List<int> GetSettableFov(int fovHeight, List<int> usableFov)
        {
            var centeredFov = GetCenteredFov(fovHeight, usableFov);
            return new List<int>
            {
                Math.Max(0, ((int) (Math.Round(centeredFov[2] / 4.0, 0))) * 4),
                Math.Min(SensorWidth, ((int) (Math.Round(centeredFov[3] / 4.0, 0))) * 4),
                Math.Max(0, ((int) (Math.Round(centeredFov[0] / 4.0, 0))) * 4),
                Math.Min(SensorHeight - 1, ((int) (Math.Round(centeredFov[1] / 4.0, 0))) * 4)
            };
        }

        /// <summary>
        /// The two int.Parse calls sit outside the try, so a bad payload there throws to the
        /// caller. Inside the try, the first InvalidCommandException stops the remaining reads and
        /// leaves their earlier stored values.
        /// </summary>
        public void StoreSettings()
        {
            if (IsMock)
            {
                return;
            }

            StoredSettings.SysInfoForRestore = info;
            StoredSettings.ImageFormat =
                (ImageFormat) int.Parse(DataManSystem.SendCommand(JackdawResources.ActiveImageTypeRead).PayLoad);
            StoredSettings.ImageSize = (ImageSize) int.Parse(DataManSystem.SendCommand("{GET(400)}").PayLoad);

            try
            {
                StoredSettings.FormatScript =
                    DataManSystem.SendCommandWithExpectedBinaryResult(JackdawResources.FormattingScript)
                        .BinaryData.ToArray();
                StoredSettings.FormatMode =
                    (FormatMode) int.Parse(DataManSystem.SendCommand(JackdawResources.FormatFunction).PayLoad);
                StoredSettings.CommScript =
                    DataManSystem.SendCommandWithExpectedBinaryResult(JackdawResources.CommunicationsCommand)
                        .BinaryData.ToArray();
                StoredSettings.CommScriptEnabled =
                    DataManSystem.SendCommand(JackdawResources.CommunicationsEnabled).PayLoad == "1"
                        ? Status.On
                        : Status.Off;
            }
            catch (InvalidCommandException)
            {
                Console.WriteLine(JackdawResources.InvalidCamera);
            }
        }

        /// <summary>
        /// Runs on the thread pool. Exceptions from the commands surface through the returned Task.
        /// </summary>
        public Task ApplyRuntimeSettings()
        {
            return Task.Run(() => ApplyRuntimeSettingsCore());
        }

        private void AddContinuousTriggerSettings()
        {
            Manager.AddTriggerSettings(TriggerType.Continuous, IntervalMode.Distance,
                BSInputType.NoChange, 0, 0, 0, 0, 0, DelayType.NoChange, -1, -1, Status.Off, Status.Off);
        }

        /// <summary>
        /// Queues a single-trigger, full-sensor, full-size bitmap acquisition with the given
        /// exposure and gain. This method does not call SendAll.
        /// </summary>
        public void AddBSCalibAcquisitionSettings(int exposure, int gain)
        {
            Manager.AddSettings(TriggerType.Single,
                new List<int> { 0, SensorWidth, 0, SensorHeight }, IntervalMode.NoChange,
                BSInputType.NoChange, DelayType.None, -1, -1, 0, 0, 0,
                -1, exposure, 10, Status.NoChange, Status.NoChange, Status.NoChange,
                gain, HDRMode.NoChange, ImageFormat.Bitmap, ImageSize.Full,
                Status.Off, Status.Off, 0, null, null, Status.Off, FormatMode.Basic, null, Status.NoChange,
                null, MSMode.NoChange, null, Status.NoChange, Status.NoChange, Status.NoChange);
        }

        /// <summary>
        /// Parameters must already exist, for example after Connect. DoTraining is set before
        /// serialising, so the JSON queued here carries it. This method does not call SendAll.
        /// </summary>
        public void AddTrainingSettings()
        {
            Parameters.DoTraining = true;

            Manager.AddScriptSettings(Parameters.GetJsonBytes(),
                Utilities.GetResourceFileBytes(Assembly.GetAssembly(typeof(BSCalibrator)),
                    "BottomScanCalibrator.Resources.WrapperFormattingScript.dmscript"), Status.On);
            Manager.AddFormatCommsSettings(
                Encoding.UTF8.GetBytes(
                    JackdawResources.TrainingFormattingScript), FormatMode.Script, null, Status.NoChange);
            Manager.AddImageSettings(Status.NoChange, null, 0, HDRMode.NoChange,
                ImageFormat.Bitmap, ImageSize.Full, Status.NoChange, Status.NoChange, 0);
        }

        /// <summary>
        /// Creates Parameters on first use. It then overlays whatever StitchingParams returns: the
        /// device JSON, the mock cache, or the last cached value after a failed read.
        /// </summary>
        public void RefreshCameraParams()
        {
            if (_parameters == null)
            {
                _parameters = new BSCameraParameters();
            }

            Parameters.UpdateFromJson(StitchingParams);
        }

        /// <summary>
        /// Changes only the local Parameters. Nothing reaches the camera until SetStitchingParams.
        /// If a setter throws, the method returns false, and fields assigned before it keep their
        /// new values. A null stitcherTimeout leaves the previous timeout.
        /// </summary>
        public bool SetCalculatedResultParams(int transY, int decoderImageOverlap, double dpi,
            double? stitcherTimeout)
        {
            try
            {
                // The timestamp is formatted with the current culture's default DateTime format.
                Parameters.StaticTimestamp = DateTime.UtcNow.ToString();
                Parameters.TransY = transY;
                Parameters.DecoderImageOverlap = decoderImageOverlap;
                Parameters.ImgResDPI = dpi;
                if (stitcherTimeout.HasValue)
                {
                    Parameters.StitcherTimeoutMs = stitcherTimeout;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The threshold is inclusive, so an interval equal to it gets the fast settings. The fast
        /// branch differs in search mode, in allowing 5 matches instead of 10, and in a local Y
        /// search size of 40 instead of 32.
        /// </summary>
        public void SetIntervalDependentBehavior(double interval_ms)
        {
            if (interval_ms <= BSConstants.FastSystemIntervalThreshold)
            {
                Parameters.MatchingSearchMode = MatchingSearchMode.ExhaustiveThenLocal;
                Parameters.MaxNumberOfMatches = 5;
                Parameters.LocalMatchingSearchSizeX = 32;
                Parameters.LocalMatchingSearchSizeY = 40;
                Parameters.ExhaustiveMatchingSearchSizeX = 32;
                Parameters.ExhaustiveMatchingSearchSizeY = 40;
            }
            else
            {
                Parameters.MatchingSearchMode = MatchingSearchMode.Exhaustive;
                Parameters.MaxNumberOfMatches = 10;
                Parameters.LocalMatchingSearchSizeX = 32;
                Parameters.LocalMatchingSearchSizeY = 32;
                Parameters.ExhaustiveMatchingSearchSizeX = 32;
                Parameters.ExhaustiveMatchingSearchSizeY = 40;
            }
        }

        /// <summary>
        /// The save command is given a 20000 ms timeout.
        /// </summary>
        public void SaveConfig()
        {
            if (IsMock)
            {
                return;
            }

            DataManSystem.SendCommand(@"{""CMD"":""SAVE_CONFIG""}", 20000);
        }

        /// <summary>
        /// Some camera systems that we buy strip out features like the one we use for BS
        /// </summary>
        /// <returns>A boolean of true if bottomscan feature key is found</returns>
        public bool HasBottomScanFeatureKey()
        {
            if (IsMock)
            {
                return true;
            }

            // The match is a case-sensitive substring search of the USER_STATE payload. Any
            // exception, including a timeout, counts as no key.
            try
            {
                return DataManSystem.SendCommand(@"{""CMD"":""USER_STATE""}").PayLoad
                    .Contains(@"BottomScan");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Some camera systems that we buy strip out features like the one we use for BS
        /// </summary>
        /// <returns>A boolean of true if corebost feature key is found</returns>
        public bool HasCoreBoostKey()
        {
            bool ret;
            if (IsMock)
            {
                return true;
            }

            // A timeout and other failures show different message boxes; both return false.
            try
            {
                ret = DataManSystem.SendCommand(@"{""CMD"":""USER_STATE""}").PayLoad.Contains("BoostCore");
            }
            catch (TimeoutException)
            {
                MessageBox.Show("This camera does not feature core boost");
                ret = false;
            }
            catch (Exception)
            {
                MessageBox.Show(@"could not check this camera for corebost" +
                                DeviceName);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// The payload is parsed as an integer and cast to PTPStatus. Any failure, including a
        /// non-numeric payload, stores and returns Unknown. A mock always reports Slave.
        /// </summary>
        public PTPStatus RefreshPtpStatus()
        {
            if (IsMock)
            {
                return PTPStatus.Slave;
            }

            try
            {
                PtpStatusInternal = (PTPStatus)int.Parse(DataManSystem
                    .SendCommand(@"{""CMD"":""PTP_STATE"",""RESULT"":""settled""}")
                    .PayLoad);
            }
            catch
            {
                PtpStatusInternal = PTPStatus.Unknown;
            }

            return PtpStatusInternal;
        }

        /// <summary>
        /// Returns at once. The returned Task is discarded, so failures in EnablePtpAndSave are not
        /// reported to the caller.
        /// </summary>
        public void RenewPtpEnable()
        {
            if (IsMock)
            {
                return;
            }

            Task.Run(() => EnablePtpAndSave());
        }

        /// <summary>
        /// Only a real camera subscribes, so info is set here. ImageUpdated is raised on whichever
        /// thread the SDK raises ImageArrived.
        /// </summary>
        private void OnImageArrived(object sender, ImageArrivedEventArgs args)
        {
            Console.WriteLine($@"image arrived from {info.SystemInfo.Name}");
            Image = new CogImage8Grey((System.Drawing.Bitmap)args.Image);
        }

        private void OnSystemXmlResultArrived(object sender, XmlResultArrivedEventArgs args)
        {
            InternalOnXmlResultArrived(sender, args);
        }

        /// <summary>
        /// When a system exists, subscriptions are removed before the property is cleared. Once it
        /// is null, RemoveSubscriptions could not reach the system's events.
        /// </summary>
        public void CleanupConnection()
        {
            if (DataManSystem != null)
            {
                RemoveSubscriptions();
            }

            DataManSystem = null;
        }

        /// <summary>
        /// Each loop walks a snapshot of the invocation list, so removing handlers during the walk
        /// is unaffected. All external handlers of this class's three events are dropped, then this
        /// class detaches from the system's four events.
        /// </summary>
        private void RemoveSubscriptions()
        {
            EventHandler eventHandler = ImageUpdated;
            var imageHandlers = (eventHandler == null) ? Array.Empty<Delegate>() : eventHandler.GetInvocationList();
            for (var i = 0; i < imageHandlers.Length; i++)
            {
                ImageUpdated -= (EventHandler)imageHandlers[i];
            }

            EventHandler disconnectedHandler = Disconnected;
            var disconnectedHandlers = disconnectedHandler?.GetInvocationList() ?? Array.Empty<Delegate>();
            for (var i = 0; i < disconnectedHandlers.Length; i++)
            {
                Disconnected -= (EventHandler)disconnectedHandlers[i];
            }

            XmlResultArrivedHandler xmlResultArrivedHandler = XmlResultArrived;
            foreach (var handler in xmlResultArrivedHandler != null ? xmlResultArrivedHandler.GetInvocationList() : Array.Empty<Delegate>())
            {
                XmlResultArrived -= (XmlResultArrivedHandler) handler;
            }

            if (DataManSystem == null)
            {
                return;
            }

            DataManSystem.ImageArrived -= OnImageArrived;
            DataManSystem.XmlResultArrived -= OnSystemXmlResultArrived;
            DataManSystem.KeepAliveResponseMissed -= OnKeepAliveResponseMissed;
            DataManSystem.SystemDisconnected -= OnDisconnected;
        }

        /// <summary>
        /// Returns true once the command is accepted; any exception gives false. A mock always
        /// returns true.
        /// </summary>
        public bool Reboot()
        {
            if (IsMock)
            {
                return true;
            }

            bool result = false;
            try
            {
                DataManSystem.SendCommand("{SET(9999,1)}");
                result = true;
            }
            catch
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// Connect runs first, so this also re-reads the stitching parameters. The payload is
        /// parsed with the current culture, and an unparsable payload gives 0.0. A mock returns
        /// 3175.
        /// </summary>
        public double GetEncoderResolution()
        {
            if (IsMock)
            {
                return 3175;
            }

            Connect();
            double result;
            if (!double.TryParse(DataManSystem.SendCommand(JackdawResources.EncoderResolutionRead).PayLoad, out result))
            {
                return 0.0;
            }
            return result;
        }

        /// <summary>
        /// Behaves like GetEncoderResolution: it connects first, gives 0.0 on an unparsable payload
        /// and returns 3175 for a mock.
        /// </summary>
        public double GetCameraInterval()
        {
            if (IsMock)
            {
                return 3175;
            }

            Connect();
            double result;
            if (!double.TryParse(DataManSystem.SendCommand(JackdawResources.CameraIntervalRead).PayLoad, out result))
            {
                return 0.0;
            }

            return result;
        }

        /// <summary>
        /// Unlike SetCameraInterval, this command carries no auto-save flag. Persisting the change
        /// needs SaveConfig.
        /// </summary>
        public void SetEncoderResolution(int resolution)
        {
            if (IsMock)
            {
                return;
            }

            Connect();
            DataManSystem.SendCommand($"{{\"CMD\":\"SET_ENC\",\"ENCODER_RESOLUTION\":{resolution}}}");
        }

        public void SetCameraInterval(int interval)
        {
            if (IsMock)
            {
                return;
            }

            Connect();
            // AUTO_SAVE_CONFIG asks the camera to persist the new interval as part of the same
            // command.
            DataManSystem.SendCommand(
                $"{{\"CMD\":\"SET_INTERVAL\",\"VALUE\":{interval},\"AUTO_SAVE_CONFIG\":true}}");
        }

        /// <summary>
        /// Serialises the current Parameters, so calls such as SetCalculatedResultParams must come
        /// first to be included.
        /// </summary>
        public void SetStitchingParams()
        {
            WriteStitchingParams(Parameters.GetJson());
        }

        /// <summary>
        /// ClearAll discards anything already queued, so only these three commands are sent. The
        /// JSON goes as binary data on 1234, between a 1334 set to 1 and a 1334 set to 2. A mock
        /// stores the JSON in _script for the next StitchingParams read.
        /// </summary>
        private void WriteStitchingParams(string json)
        {
            if (IsMock)
            {
                _script = json;
                return;
            }

            var binaryData = new BSDmccCommand(DmccType.Set, "{SET(1234)}");
            binaryData.AddBinaryData(Encoding.UTF8.GetBytes(json));
            Manager.ClearAll();
            Manager.Commands.Add(new BSDmccCommand(DmccType.Set, "{SET(1334)}", new object[] {1}));
            Manager.Commands.Add(binaryData);
            Manager.Commands.Add(new BSDmccCommand(DmccType.Set, "{SET(1334)}", new object[] {2}));
            Manager.SendAll();
        }

        public void SetDecoderScript(string decoderScript)
        {
            if (IsMock)
            {
                return;
            }

            Connect();
            var bytes = Encoding.UTF8.GetBytes(decoderScript);
            // SIZE is the UTF-8 byte count, not the character count; "é" is one character but two
            // bytes.
            DataManSystem.SendCommand($@"{{""CMD"":""LOAD_SCRIPT"",""SIZE"":{bytes.Length}}}", bytes);
        }

        public void SetExposure(int exposure)
        {
            if (IsMock)
            {
                return;
            }

            Connect();
            DataManSystem.SendCommand($"{{SET({BSConstants.Exposure},{exposure})}}");
        }

        /// <summary>
        /// A mock returns 50, and an unparsable payload returns 0.
        /// </summary>
        public int GetExposure()
        {
            if (IsMock)
            {
                return 50;
            }

            Connect();
            int result;
            if (!int.TryParse(DataManSystem.SendCommand($"{{GET({BSConstants.Exposure})}}").PayLoad, out result))
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// The gain is formatted with a decimal point in every culture, as the camera reads it.
        /// </summary>
        public void SetGain(double gain)
        {
            if (IsMock)
            {
                return;
            }

            Connect();
            DataManSystem.SendCommand($"{{SET({BSConstants.Gain},{gain.ToString(CultureInfo.InvariantCulture)})}}");
        }

        /// <summary>
        /// Parsing with the invariant culture matches SetGain, so a payload of "1.5" reads as 1.5
        /// in every locale. A mock returns 2.0, and an unparsable payload returns 0.0.
        /// </summary>
        public double GetGain()
        {
            if (IsMock)
            {
                return 2.0;
            }

            Connect();
            double result;
            if (!double.TryParse(DataManSystem.SendCommand($"{{GET({BSConstants.Gain})}}").PayLoad, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return 0.0;
            }

            return result;
        }

        /// <summary>
        /// DoTraining is cleared before the parameters are serialised. ClearAll drops anything left
        /// queued, for instance training settings. If StoreSettings never ran, format and image
        /// values come from the settings passed to the constructor, or from a freshly built
        /// default.
        /// </summary>
        private void ApplyRuntimeSettingsCore()
        {
            Status mirrorVertical, mirrorHorizontal;

            // Upstream mounting mirrors the image vertically, Downstream horizontally, and any
            // other direction leaves both untouched.
            switch (Direction)
            {
                case BSDirection.Upstream:
                    mirrorVertical = Status.On;
                    mirrorHorizontal = Status.Off;
                    break;
                case BSDirection.Downstream:
                    mirrorVertical = Status.Off;
                    mirrorHorizontal = Status.On;
                    break;
                default:
                    mirrorVertical = Status.NoChange;
                    mirrorHorizontal = Status.NoChange;
                    break;
            }

            Parameters.DoTraining = false;

            Manager.ClearAll();

            AddContinuousTriggerSettings();

            Manager.AddFormatCommsSettings(StoredSettings.FormatScript, StoredSettings.FormatMode, null,
                Status.NoChange);

            // The mirroring follows Direction. Format and size restore what StoreSettings captured.
            Manager.AddImageSettings(Status.NoChange, null, 0, HDRMode.Global, StoredSettings.ImageFormat,
                StoredSettings.ImageSize, mirrorVertical, mirrorHorizontal, BSConstants.ImageBufferSize_b);

            Manager.AddScriptSettings(Parameters.GetJsonBytes(),
                Utilities.GetResourceFileBytes(Assembly.GetAssembly(typeof(BSCalibrator)),
                    "BottomScanCalibrator.Resources.WrapperFormattingScript.dmscript"), Status.On);

            Manager.AddMSSettings(MSMode.On, null);

            Manager.AddPTPSettings(Status.Off, Status.Off, Status.NoChange);

            Manager.SendAll();
        }

        /// <summary>
        /// PTP is enabled before the save, so the saved configuration includes it. The save gets a
        /// 20000 ms timeout.
        /// </summary>
        private void EnablePtpAndSave()
        {
            DataManSystem.SendCommand(@"{""CMD"":""PTP_ENABLE"",""VALUE"":true}");
            DataManSystem.SendCommand(@"{""CMD"":""SAVE_CONFIG""}", 20000);
        }
    }
}
