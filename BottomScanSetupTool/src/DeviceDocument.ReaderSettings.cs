using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Discovery;
using Cognex.VisionPro;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument : UserControl
    {
        /// <summary>
        /// When true, CalculateCameraParams passes null instead of a computed timeout.
        /// </summary>
        public bool UseCustomStitcherTimeout
        {
            get { return useCustomStitcherTimeout; }
            set { useCustomStitcherTimeout = value; }
        }

        public event EventHandler<ImageArrivedDeviceDocumentEventArgs> ImageArrived
        {
            add { imageArrivedHandler += value; }
            remove { imageArrivedHandler -= value; }
        }

        protected virtual void OnVisionToolRan(EventArgs e)
        {
            visionToolRanHandler?.Invoke(this, e);
        }

        protected virtual void RaiseReaderDisconnected()
        {
            readerDisconnectedHandler?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseReaderConnectionFailed()
        {
            readerConnectionFailed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaiseReaderConnected()
        {
            readerConnected?.Invoke(this, EventArgs.Empty);
        }

        public enum ConnectionStatus { NOT_INITIALIZED, CONNECTED, DISCONNECTED }

        private int setupResult;

        /// <summary>
        /// NOT_INITIALIZED when the camera connected but the last setup (storing its settings)
        /// failed.
        /// </summary>
        public ConnectionStatus Status => !IsConnected ? ConnectionStatus.DISCONNECTED : setupResult < 0 ? ConnectionStatus.NOT_INITIALIZED : ConnectionStatus.CONNECTED;

        /// <summary>
        /// True when the reader lacks the core boost feature key.
        /// </summary>
        public bool NeedsCoreBoost => Camera != null && !Camera.HasCoreBoostKey();

        public bool IsStaticCalibrationModeDone { get; set; }

        public Task<Exception> RunPerspectiveTool(object sender = null, EventArgs e = null) => CalibrateWithTimeout();

        /// <summary>
        /// Cycles the camera's input line settings on a worker thread.
        /// </summary>
        public Task ToggleInputLines() => Task.Run(() => Camera?.ResetInputLines());

        /// <summary>
        /// Sets up the camera on a worker thread through CameraConnector: backup writes a backup to
        /// folder/file after a fresh connection, useStoredSettings reconnects with the settings of
        /// the previous connection. Returns 0 on success and -1 on failure.
        /// </summary>
        private Task<int> ConnectCamera(bool backup, bool useStoredSettings, string folder, string file) =>
            Task.Run(() => setupResult = new CameraConnector { Owner = this, WriteBackup = backup, UseStoredSettings = useStoredSettings, BackupFolder = folder, BackupFile = file }.SetupCamera());

        private void PostEnabledState(bool connected) =>
            syncContext.Post(new ConnectionStateUpdater { Owner = this, IsConnected = connected }.UpdateConnectionUi, null);

        /// <summary>
        /// The camera dropped: listeners are told, then it is reconnected with its stored settings.
        /// </summary>
        internal async void OnReaderStateChanged(object sender, EventArgs e)
        {
            RaiseReaderDisconnected();
            PostEnabledState(await ConnectCamera(false, true, "", "") == 0);
        }

        // Wait until the reader has been discovered. Gives up after 45 seconds.
        private bool WaitForDiscovery()
        {
            // Currently there is no way to cancel a discoverer, so we need to manage it ourselves. 
            bool cancelRequested = false;
            CancellationTokenSource cancelSource = new CancellationTokenSource();

            var discoverer = new EthSystemDiscoverer();
            var state = new DiscoveryState { Owner = this, Discoverer = discoverer, CancelToken = cancelSource.Token };
            var systemDiscoveredHandler = new EthSystemDiscoverer.SystemDiscoveredHandler(state.OnReaderDiscovered);
            discoverer.SystemDiscovered += systemDiscoveredHandler;
            // The polling loop only exits when the discoverer stops on its own or cancelRequested
            // is set; cancelling the token does not stop a loop that is already running.
            Task discoveryTask = Task.Run(() =>
            {
                state.RunDiscoveryLoop();
                while (discoverer.IsDiscovering)
                {
                    if (cancelRequested)
                    {
                        discoverer.Stop();
                        break;
                    }
                    Thread.Sleep(100);
                }

            }, cancelSource.Token);


            // The 45 second limit runs in parallel with the polling task; whichever finishes first
            // decides the result, and both paths cancel the shared token so neither outlives this
            // call.
            Task timeout = Task.Delay(45 * 1000, cancelSource.Token);

            // Blocks the calling thread on .Result until discovery ends or the timeout elapses, so
            // this method must not be called where blocking is unacceptable.
            if (Task.WhenAny(discoveryTask, timeout).Result == timeout)
            {
                cancelSource.Cancel();
                cancelRequested = true;
                discoverer.SystemDiscovered -= systemDiscoveredHandler;
                RaiseReaderConnectionFailed();
                return false;
            }
            else
            {
                cancelSource.Cancel();
                // Short pause before detaching the handler so that discovery callbacks still in
                // flight can reach OnReaderDiscovered.
                Thread.Sleep(500);
                // The handler is detached here, and on timeout above.
                discoverer.SystemDiscovered -= systemDiscoveredHandler;
                return true;
            }
        }

        internal string GetCameraSerialNumber()
        {
            return Camera.GetSerialNumber();
        }

        internal Boolean HasBottomScanFeatureKey()
        {
            //this returns true if the feature is unlocked
            return Camera?.HasBottomScanFeatureKey() ?? true;
        }

        internal BSDmccManagerResultSet GetManagerResults()
        {
            return Camera.Manager.GetResultSet();
        }


        // This is a callback function that will receive the parsed XML string.  
        private void OnXmlResultArrived(object sender, XmlResultArrivedEventArgs e)
        {
            var encoded = ExtractSdsResult(e.XmlResult);
            // SdsResult is kept only when the decoded text contains the expected marker; otherwise
            // it is cleared to null.
            if (encoded.Contains(ResourceStrings.StringLookup.GetString(7532))) SdsResult = encoded; else SdsResult = null;
        }

        private string ExtractSdsResult(string xmlResult)
        {
            string returnValue = "";
            XmlNodeList xmlNodes = null;
            XmlNode xmlData = null;

            XmlAttribute xmlAttr = null;
            XmlNode xmlID = null;

            XmlDocument searchXml = new XmlDocument();
            // Setting the resolver to null stops the parser from resolving external resources
            // referenced by the result XML.
            searchXml.XmlResolver = null;
            searchXml.LoadXml(xmlResult);

            xmlNodes = searchXml.SelectNodes(ResourceStrings.StringLookup.GetString(7544));

            // With no matching node the result is an empty string, which the caller treats as no
            // SDS result.
            if (xmlNodes == null || xmlNodes.Count == 0)
            {
                return returnValue;
            }

            XmlNode node = xmlNodes[0];
            xmlData = node.SelectSingleNode(ResourceStrings.StringLookup.GetString(7576));
            xmlID = node.SelectSingleNode(ResourceStrings.StringLookup.GetString(7602));

            Console.WriteLine(xmlID.InnerText);

            if (systemInfo != null)
            {
                // Only data from the reader this document is connected to is decoded. Results
                // naming another system are ignored.
                if (string.Equals(systemInfo.SystemInfo.Name, xmlID.InnerText))
                {
                    xmlAttr = xmlData.Attributes[ResourceStrings.StringLookup.GetString(7632)];
                    if (xmlAttr != null && xmlAttr.InnerText == ResourceStrings.StringLookup.GetString(7652))
                    {
                        if (!string.IsNullOrEmpty(xmlData.InnerText))
                        {
                            // The payload is base64-encoded UTF-8 text. A payload that is not
                            // valid base64 throws here.
                            var buffer = Convert.FromBase64String(xmlData.InnerText);
                            returnValue = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                        }
                    }
                }
            }

            return returnValue;
        }

        private void OnCameraImageReady(object source, EventArgs e)
        {
            // Subscribers receive a bitmap copy of the camera image, while the display is given
            // the camera image itself.
            imageArrivedHandler?.Invoke(source, new ImageArrivedDeviceDocumentEventArgs(this, Camera.Image.ToBitmap()));
            DisplayImage(Camera.Image);
        }

        public void ClearImage()
        {
            DisplayImage(null);
        }


        /// <summary>
        /// Set all of the acquisition parameters required for the bottom side calibration
        /// </summary>
        /// <param name="applyMstSettings">whether or not to apply mst settings</param>
        /// <param name="groupName">the group name to apply to the mst settings</param>
        /// <param name="isMaster">whether or not it is a master or a slave</param>
        /// <returns>returns 0 when there are no errors, or the number of settings that had errors/did not get wrote</returns>
        public int ApplyCalibrationAcquisitionSettings(bool applyMstSettings, string groupName, bool isMaster, int exposure, int gain)
        {
            // force the tool to use the correct acquisition settings
            try
            {
                // Clears any queued commands first, so that only the settings added below are
                // sent.
                Camera.Manager.ClearAll();
                Camera.AddBSCalibAcquisitionSettings(exposure, gain);

                // note - this should always be ignored for the bottom...
                if (applyMstSettings)
                {
                    // A value of NoChange, -1 or null appears to leave that parameter unset. This
                    // call sets only the master/slave mode (Master for master, On for a slave) and
                    // the group name.
                    Camera.Manager.AddSettings(TriggerType.NoChange, null, IntervalMode.NoChange, BSInputType.NoChange, DelayType.NoChange, -1, -1, 0, 0, 0, -1, 0, 0, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, 0d, HDRMode.NoChange, ImageFormat.NoChange, ImageSize.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, 0, null, null, BottomScanCalibrator.Status.NoChange, FormatMode.NoChange, null, BottomScanCalibrator.Status.NoChange, null, isMaster ? MSMode.Master : MSMode.On, groupName, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange);
                    // The second call sets only the three trailing status flags. The last flag is
                    // Off for the master and On for a slave.
                    Camera.Manager.AddSettings(TriggerType.NoChange, null, IntervalMode.NoChange, BSInputType.NoChange, DelayType.NoChange, -1, -1, 0, 0, 0, -1, 0, 0, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, 0d, HDRMode.NoChange, ImageFormat.NoChange, ImageSize.NoChange, BottomScanCalibrator.Status.NoChange, BottomScanCalibrator.Status.NoChange, 0, null, null, BottomScanCalibrator.Status.NoChange, FormatMode.NoChange, null, BottomScanCalibrator.Status.NoChange, null, MSMode.NoChange, null, BottomScanCalibrator.Status.On, BottomScanCalibrator.Status.On, isMaster ? BottomScanCalibrator.Status.Off : BottomScanCalibrator.Status.On);
                }

                // Only a Real document sends the settings. Any other type returns 0 without
                // sending, even though settings were queued.
                if (DeviceDocumentType == DeviceDocumentType.Real)
                {
                    Camera.Manager.SendAll();
                }
                else
                {
                    return 0;
                }
            }
            catch (DataManException ex)
            {
                MessageBox.Show(MessageFromException(ResourceStrings.StringLookup.GetString(7668) + Environment.NewLine + ResourceStrings.StringLookup.GetString(7788), ex));
            }
            // Reached after a successful send or after a DataManException. The count of failed
            // plus unsent commands is the error total, and it is 0 when everything was written.
            return Camera.Manager.ErrorCommands.Count + Camera.Manager.UnsentCommands.Count;
        }

        public void ApplyTrainingSettings()
        {
            // force training to use the correct acquisition settings
            try
            {
                Camera.Manager.ClearAll();
                Camera.AddTrainingSettings();
                Camera.Manager.SendAll();
            }
            catch (DataManException ex)
            {
                MessageBox.Show(MessageFromException(ResourceStrings.StringLookup.GetString(7952), ex));
            }
        }

        public bool CalculateCameraParams(BSSystemParameters systemParameters, double maxCodeLength_mm)
        {
            // Interval-dependent behaviour is set before the result parameters are calculated and
            // applied.
            Camera.SetIntervalDependentBehavior(systemParameters.AcqInterval_ms);
            // Lengths in millimetres are converted to pixels using the calibrated DPMM. The
            // maximum code length gets a 10% margin, so 50 mm at 8 DPMM becomes round(440) = 440.
            // The timeout is encoder resolution divided by belt speed, for example 0.5 mm / 2 m/s
            // = 0.25.
            return Camera.SetCalculatedResultParams((int)Math.Round(systemParameters.EncoderResolution_mm * Calibrator.DPMM), (int)Math.Round(maxCodeLength_mm * Calibrator.DPMM * 1.1), Calibrator.DPI,
                !UseCustomStitcherTimeout ? systemParameters.EncoderResolution_mm / systemParameters.BeltSpeed_mps : (double?)null);
        }

        public PTPStatus RefreshPtpStatus()
        {
            return Camera.RefreshPtpStatus();
        }

        internal Dictionary<string, string> GetCalibrationValues()
        {

            return new Dictionary<string, string>()
            {
                [ResourceStrings.StringLookup.GetString(8024)] = Calibrator.Pan.ToString("N"),
                [ResourceStrings.StringLookup.GetString(8046)] = Calibrator.Tilt.ToString("N"),
                [ResourceStrings.StringLookup.GetString(8058)] = Calibrator.ConveyorRoll.ToString("N"),
                [ResourceStrings.StringLookup.GetString(8070)] = Calibrator.DPMM.ToString("N")
            };
        }

        public string MessageFromException(string prompt, DataManException ex)
        {
            string message = prompt;
            List<Type> typesWithExtraInfo = new List<Type>
            {
                typeof(Cognex.DataMan.SDK.OperationCanceledException),
                typeof(UnknownErrorException),
                typeof(InvalidResponseException),
                typeof(ParameterRejectedException),
                typeof(InvalidParameterException),
                typeof(IncorrectChecksumException)
            };

            // For these exception types an extra property, fetched by reflection, is appended
            // before the exception message.
            if (typesWithExtraInfo.Contains(ex.GetType()))
            {
                message = message + Environment.NewLine + ex.GetType().GetProperty(ResourceStrings.StringLookup.GetString(534)).GetValue(ex)?.ToString();
            }
            message = message + Environment.NewLine + ex.Message;
            return message;
        }

        public bool BackupCamera(string backupPath, string backupFolderName)
        {
            try
            {
                // Any failure during backup is caught and reported only as false.
                Camera.Backup(backupPath, backupFolderName);
                return true;
            }
            catch
            {
            }
            return false;
        }

        public void UpdatePerspectiveToolResults(bool success)
        {
            // This can be called from a worker thread, so it re-enters itself on the UI thread
            // before touching labels.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => UpdatePerspectiveToolResults(success)));
                return;
            }

            if (display.Image != null)
            {
                // The Euler order is set before Pan and Tilt are read, so the displayed angles use
                // that convention.
                Calibrator.EulerOrder = ResourceStrings.StringLookup.GetString(8094);
                if (success)
                {
                    // Pan and tilt near parallel show a fixed text instead of a number.
                    panLabel.Text = Calibrator.PanNearParallel ? ResourceStrings.StringLookup.GetString(8104) : Calibrator.Pan.ToString("N");
                    tiltLabel.Text = Calibrator.TiltNearParallel ? ResourceStrings.StringLookup.GetString(8104) : Calibrator.Tilt.ToString("N");
                    dpmmLabel.Text = Calibrator.DPMM.ToString(ResourceStrings.StringLookup.GetString(54));
                    AddCalibrationMarkers();
                }
                else
                {
                    panLabel.Text = ResourceStrings.StringLookup.GetString(154);
                    tiltLabel.Text = ResourceStrings.StringLookup.GetString(154);
                    dpmmLabel.Text = ResourceStrings.StringLookup.GetString(154);
                }
            }

            // Raised even when no image is displayed, so listeners are notified after every tool
            // run.
            OnVisionToolRan(EventArgs.Empty);
        }
    }
}
