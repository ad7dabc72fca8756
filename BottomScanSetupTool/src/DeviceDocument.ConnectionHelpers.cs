/*
 * Groups thin WinForms and VisionPro helpers with the capture and connection logic of the device
 * document. Each helper in the first region takes its target as an untyped object, casts it to one
 * concrete control or collection type, and reads or sets a single member. The nested classes carry
 * the state for callbacks: setting up the camera, showing a settings error, polling the network
 * for a reader, and switching the UI between connected and disconnected. Work that touches
 * controls is handed to the UI thread through the document's synchronization context rather than
 * run on the calling thread.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;

using Cognex.VisionPro;
using Cognex.VisionPro.Display;

using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Discovery;

using BottomScanCalibrator;

namespace BottomScanSetupTool
{
	public partial class DeviceDocument : UserControl
	{
        #region Control helpers

        /// <summary>
        /// Every helper here casts directly, so an argument of another type throws
        /// InvalidCastException, and a null target throws NullReferenceException when the member is
        /// accessed.
        /// </summary>
        internal static void SetDisplayMouseWheelMode(object display, CogDisplayMouseWheelModeConstants mode)
        {
            ((CogDisplay)display).MouseWheelMode = mode;
        }

        internal static void SetDisplayMouseWheelSensitivity(object display, double sensitivity)
        {
            ((CogDisplay)display).MouseWheelSensitivity = sensitivity;
        }

        internal static void SetControlName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        internal static object GetResourceObject(object resources, object name)
        {
            // ResourceManager.GetObject returns null when no resource has this name; callers get
            // that null back unchanged.
            return ((ResourceManager)resources).GetObject((string)name);
        }

        internal static void SetControlSize(object control, Size size)
        {
            ((Control)control).Size = size;
        }

        internal static void SetPanelAutoSizeMode(object panel, AutoSizeMode mode)
        {
            ((Panel)panel).AutoSizeMode = mode;
        }

        internal static void SetTableColumnCount(object table, int count)
        {
            ((TableLayoutPanel)table).ColumnCount = count;
        }

        internal static object GetTableColumnStyles(object table)
        {
            // This is the table's own collection, not a copy, so styles added through
            // AddColumnStyle take effect on the table.
            return ((TableLayoutPanel)table).ColumnStyles;
        }

        internal static int AddColumnStyle(object styles, object style)
        {
            // Returns the index the style was given in the collection.
            return ((TableLayoutColumnStyleCollection)styles).Add((ColumnStyle)style);
        }

        internal static object GetTableControls(object table)
        {
            return ((TableLayoutPanel)table).Controls;
        }

        /// <summary>
        /// Places the control in the given column and row cell of the table.
        /// </summary>
        internal static void AddTableControl(object controls, object control, int column, int row)
        {
            ((TableLayoutControlCollection)controls).Add((Control)control, column, row);
        }

        internal static void SetControlDock(object control, DockStyle dock)
        {
            ((Control)control).Dock = dock;
        }

        internal static void SetControlMargin(object control, Padding margin)
        {
            ((Control)control).Margin = margin;
        }

        internal static int AddRowStyle(object styles, object style)
        {
            return ((TableLayoutRowStyleCollection)styles).Add((RowStyle)style);
        }

        internal static void AddControl(object controls, object control)
        {
            ((Control.ControlCollection)controls).Add((Control)control);
        }

        internal static object GetControls(object control)
        {
            return ((Control)control).Controls;
        }

        internal static void AddControlClickHandler(object control, object handler)
        {
            ((Control)control).Click += (EventHandler)handler;
        }

        internal static void SetButtonUseVisualStyleBackColor(object button, bool value)
        {
            ((ButtonBase)button).UseVisualStyleBackColor = value;
        }

        internal static void SetGroupBoxTabStop(object groupBox, bool value)
        {
            ((GroupBox)groupBox).TabStop = value;
        }

        internal static void SetControlPadding(object control, Padding padding)
        {
            ((Control)control).Padding = padding;
        }

        internal static void SetAutoScaleDimensions(object control, SizeF dimensions)
        {
            ((ContainerControl)control).AutoScaleDimensions = dimensions;
        }

        /// <summary>
        /// Ends a batch of initialization begun with ISupportInitialize.BeginInit on the same
        /// component.
        /// </summary>
        internal static void EndInitialize(object component)
        {
            ((ISupportInitialize)component).EndInit();
        }

        internal static void PerformControlLayout(object control)
        {
            ((Control)control).PerformLayout();
        }

        /// <summary>
        /// Passing true also runs any layout that was suspended and is still pending.
        /// </summary>
        internal static void ResumeControlLayout(object control, bool performLayout)
        {
            ((Control)control).ResumeLayout(performLayout);
        }

        #endregion

		#region Private Methods
		/// <summary/>
		private async void OnCaptureClicked(object sender, EventArgs e)
		{
            // The reader is reported as disconnected before the new connection attempt, so the UI
            // does not treat the old connection as usable.
            RaiseReaderDisconnected();

            int result = await ConnectCamera(false, true, "", "");

            // Only a result of 0 counts as success; any other value gives PostEnabledState false.
            PostEnabledState(result == 0);
        }

		/// <summary>Opens the slice processor on a connection of its own to this reader.</summary>
		internal void OpenSliceProcessor(object sender, EventArgs e)
		{
			var info = systemInfo.SystemInfo;
			// The slice processor gets a DataManSystem of its own, built from the address and port
			// last stored in systemInfo, separate from Camera.
			var system = new DataManSystem(new EthSystemConnector(info.IPAddress, info.Port));
			system.Connect();
			// The form is disposed when the modal dialog closes.
			using (var form = new SliceProcessor(system, info.IPAddress))
				form.ShowDialog();
		}
		#endregion

        #region Connection helpers

        /// <summary>
        /// Creates the camera, connects it and stores or restores its settings.
        /// </summary>
        private sealed class CameraConnector
        {
            public DeviceDocument Owner;
            /// <summary>
            /// When true, setup first waits for discovery, hands the previous camera's stored
            /// settings to the new camera, and skips storing and backup.
            /// </summary>
            public bool UseStoredSettings;
            public bool WriteBackup;
            /// <summary>
            /// A backup is written only when WriteBackup is set and both BackupFolder and
            /// BackupFile are non-empty.
            /// </summary>
            public string BackupFolder;
            public string BackupFile;

            /// <summary>
            /// Returns 0 on success and -1 on any failure: discovery not completed, Connect
            /// throwing, or a DataManException while storing settings.
            /// </summary>
            internal int SetupCamera()
            {
                EthSystemConnector connector = null;

                // Document types other than Real get a camera with no network connector and no
                // stored settings. Its Connect result is taken as success without any discovery.
                if (Owner.DeviceDocumentType != DeviceDocumentType.Real)
                {
                    Owner.Camera = new BSCamera(null, Owner.systemInfo, null);
                    Owner.Camera.Connect();
                    return 0;
                }

                // Discovery is waited for only when stored settings are reused; a fresh setup
                // connects straight to the current address.
                if (UseStoredSettings && !Owner.WaitForDiscovery())
                    return -1;

                // Read after discovery because OnReaderDiscovered may have replaced SystemInfo
                // with a newer address and port.
                EthSystemDiscoverer.SystemInfo info = Owner.systemInfo.SystemInfo;
                connector = new EthSystemConnector(info.IPAddress, info.Port);

                if (Owner.Camera != null)
                    Owner.Camera.CleanupConnection();

                // The argument is evaluated before the assignment, so StoredSettings comes from
                // the camera being replaced, after its connection was cleaned up.
                Owner.Camera = new BSCamera(connector, Owner.systemInfo, UseStoredSettings && Owner.Camera != null ? Owner.Camera.StoredSettings : null);

                // Handlers are attached before Connect, so the new camera already reports updates,
                // disconnection and XML results from the first connection onward.
                Owner.SubscribeCameraUpdates();

                Owner.Camera.Disconnected += new EventHandler(Owner.OnReaderStateChanged);

                Owner.Camera.XmlResultArrived += new XmlResultArrivedHandler(Owner.OnXmlResultArrived);

                try
                {
                    Owner.Camera.Connect();
                    // TransY is read on the UI thread after a successful Connect, because
                    // transYLabel is a WinForms control.
                    Owner.syncContext.Post(new SendOrPostCallback(UpdateTransYText), null);
                }
                catch (System.Exception)
                {
                    // On a failed Connect the half-opened connection is released and the failure
                    // is reported before returning -1; the TransY update is not posted.
                    Owner.Camera.CleanupConnection();

                    Owner.RaiseReaderConnectionFailed();

                    return -1;
                }

                try
                {
                    if (!UseStoredSettings)
                    {
                        // Settings are read from the reader only on a fresh setup; the backup
                        // depends on them being stored first.
                        Owner.Camera.StoreSettings();

                        if (WriteBackup && !String.IsNullOrEmpty(BackupFolder) && !String.IsNullOrEmpty(BackupFile))
                            Owner.Camera.Backup(BackupFolder, BackupFile);
                    }
                }
                catch (DataManException e)
                {
                    ConnectionErrorHandler handler = new ConnectionErrorHandler();
                    handler.Owner = this;
                    handler.Error = e;

                    // The message box is posted to the UI thread and setup returns -1 at once,
                    // without waiting for it to close.
                    Owner.syncContext.Post(new SendOrPostCallback(handler.ShowConnectionError), null);

                    return -1;
                }

                return 0;
            }

            internal void UpdateTransYText(object state)
            {
                // Runs on the UI thread through the posted callback, once Connect has succeeded.
                Owner.transYLabel.Text = Owner.Camera.Parameters.TransY.ToString();
            }
        }

        /// <summary>
        /// Shows the error raised while loading the settings.
        /// </summary>
        private sealed class ConnectionErrorHandler
        {
            public DataManException Error;
            public CameraConnector Owner;

            internal void ShowConnectionError(object state)
            {
                // Builds the text from the exception with the prefix "Load Settings:" through the
                // document's MessageFromException.
                MessageBox.Show(Owner.Owner.MessageFromException("Load Settings:", Error));
            }
        }

        /// <summary>
        /// Searches the network for the camera until it is found or the search is cancelled.
        /// </summary>
        private sealed class DiscoveryState
        {
            public DeviceDocument Owner;
            public bool Found;
            public EthSystemDiscoverer Discoverer;
            public CancellationToken CancelToken;

            internal void OnReaderDiscovered(EthSystemDiscoverer.SystemInfo si)
            {
                // Readers are matched by MAC address; any other reader that answers the discovery
                // is ignored.
                if (si.MacAddress != Owner.systemInfo.MacAddress)
                    return;

                // The discovered record replaces the stored one, so a reader that changed address
                // is still reached at its new IP address and port.
                Owner.systemInfo.SystemInfo = si;
                Found = true;
            }

            internal void RunDiscoveryLoop()
            {
                // Cancellation and Found are checked once per pass; a cancel during the sleep is
                // seen only when it ends, up to 5000 ms later.
                while (!CancelToken.IsCancellationRequested)
                {
                    if (Found)
                        return;

                    Discoverer.Discover();
                    // With this pause, a reader found just after a pass starts is picked up on the
                    // next pass, at most about 5 seconds later.
                    Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Updates the user interface after the connection state changed.
        /// </summary>
        private sealed class ConnectionStateUpdater
        {
            public bool IsConnected;
            public DeviceDocument Owner;

            internal void UpdateConnectionUi(object state)
            {
                // Only the connected case raises an event here; a disconnect just disables the
                // panels and updates the labels.
                if (IsConnected)
                    Owner.RaiseReaderConnected();

                Owner.display.Enabled = IsConnected;
                Owner.middlePanel.Enabled = IsConnected;
                Owner.topPanel.Enabled = IsConnected;

                string deviceName = Owner.systemInfo != null ? Owner.systemInfo.ToString() : null;
                // With no systemInfo the name is null, so a disconnected document shows just "
                // (not connected)" and a connected one an empty label.
                Owner.deviceNameLabel.Text = deviceName + (IsConnected ? "" : " (not connected)");

                // reconnectButton is the opposite of the working panels. It is shown and enabled
                // only while disconnected.
                Owner.reconnectButton.Enabled = !IsConnected;
                // While disconnected, reconnectButton is the only one of these controls left
                // enabled.
                Owner.reconnectButton.Visible = !IsConnected;
            }
        }

        #endregion
	}
}
