/*
 * Holds the setup view for one bottom-scan device: a display with interactive overlays (two
 * conveyor-boundary segments, two vertical clip lines and an ROI rectangle), plus a calibrator, a
 * stitching trainer and the assigned camera. The document is virtual or real, fixed at
 * construction by whether an info wrapper is passed, and several properties fall back to
 * type-based or placeholder values when no camera is assigned. The constructor builds every
 * overlay hidden, then tries to connect the camera; only on success does it attach the overlay
 * change handlers and seed the clip lines from the calibrator. Clip-line drags are snapped to
 * multiples of 16 inside the sensor width and sent back to the calibrator. The events use
 * lock-free compare-exchange accessors, so subscribers can be added or removed from any thread.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using BottomScanCalibrator;
using Cognex.DataMan.SDK.Discovery;
using Cognex.VisionPro;
using Cognex.VisionPro.Display;
using Cognex.VisionPro.ImageFile;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument : UserControl
    {
        /// <summary>
        /// Captured from SynchronizationContext.Current in the constructor, so it is null when the
        /// control is built on a thread that has no context.
        /// </summary>
        private readonly SynchronizationContext syncContext;
        private readonly CogImageFileTool imageFileTool = new CogImageFileTool();
        private readonly BSSystemInfoWrapper systemInfo;
        public StitcherCalibrationResult StitcherCalibrationResult;
        /// <summary>
        /// Magenta segments that can be dragged in every degree of freedom. Once construction
        /// succeeds, a change to either one goes to OnGapLineChanged.
        /// </summary>
        private readonly CogLineSegment ConveyorBoundaryOne;
        private readonly CogLineSegment ConveyorBoundaryTwo;
        /// <summary>
        /// Yellow lines rotated by π/2, which makes them vertical. Only their position can be
        /// dragged, so X is the one value the code reads back.
        /// </summary>
        private readonly CogLine leftClipLine;
        private readonly CogLine rightClipLine;
        /// <summary>
        /// Starts at the enum's default value, so assigning that same value first leaves both
        /// panels untouched.
        /// </summary>
        private DeviceDocumentMode _mode;
        /// <summary>
        /// Starts as a hidden 1×1 rectangle at the origin. After a successful connect,
        /// DraggingStopped calls MarkImageChanged and Changed calls ClampRoiToImage.
        /// </summary>
        public readonly CogRectangle Roi;
        private bool imageChangePending;
        private bool manualGapControlsShown;
        private BSCamera activeCamera;
        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        private readonly DeviceDocumentType documentType;
        private readonly BSCalibrator calibrator;
        private BSInstallationParameters installationParams;
        private bool manualGapEnabled;
        private readonly BSStitchingTrainer stitchingTrainer;
        private string sdsResultText;
        /// <summary>
        /// The backing delegates for the events below. They are only replaced through
        /// Interlocked.CompareExchange in the event accessors.
        /// </summary>
        private EventHandler visionToolRanHandler;
        private EventHandler readerDisconnectedHandler;
        private EventHandler readerConnected;
        private EventHandler readerConnectionFailed;
        private EventHandler<ImageArrivedDeviceDocumentEventArgs> imageArrivedHandler;
        private bool useCustomStitcherTimeout;

        /// <summary>
        /// The constructor reads openImageButton, SdsResultBox, virtualLabel and deviceNameLabel
        /// only after InitializeComponent has been called.
        /// </summary>
        private IContainer components;
        private Button reconnectButton;
        private Button perspectiveButton;
        private Button rollButton;
        private CogDisplay display;
        private GroupBox resultsGroup;
        private Label headerLabel;
        private Label deviceNameLabel;
        private Label dpmmLabel;
        private Label dpmmCaptionLabel;
        private Label transYLabel;
        private Label transYCaptionLabel;
        private Label sliceLabel;
        private Label sliceCaptionLabel;
        private Label panLabel;
        private Label panCaptionLabel;
        private Label conveyorRollLabel;
        private Label rollCaptionLabel;
        private Label tiltLabel;
        private Label tiltCaptionLabel;
        private Label trainedTransYLabel;
        private Label trainedTransYCaptionLabel;
        private Panel topPanel;
        private Panel middlePanel;
        private Panel bottomPanel;
        private Panel dynamicPanel;
        private Panel staticPanel;
        private TableLayoutPanel layoutPanel;
        private GroupBox virtualOptionsGroup;
        private Button openImageButton;
        private Label virtualLabel;
        private TextBox SdsResultBox;

        /// <summary>
        /// backupPath, mrsGroupName and backup are used only to call ConnectCamera, together with a
        /// fixed false argument.
        /// </summary>
        public DeviceDocument(
            BSSystemInfoWrapper infoWrapper,
            string backupPath,
            string mrsGroupName,
            bool backup = false)
        {
            // Every overlay is created before InitializeComponent and starts hidden, so nothing is
            // drawn until other code makes it visible.
            ConveyorBoundaryOne = new CogLineSegment
            {
                Color = CogColorConstants.Magenta,
                GraphicDOFEnable = CogLineSegmentDOFConstants.All,
                Interactive = true,
                Visible = false
            };

            ConveyorBoundaryTwo = new CogLineSegment
            {
                Color = CogColorConstants.Magenta,
                GraphicDOFEnable = CogLineSegmentDOFConstants.All,
                Interactive = true,
                Visible = false
            };

            leftClipLine = new CogLine
            {
                Color = CogColorConstants.Yellow
            };
            leftClipLine.GraphicDOFEnable = CogLineDOFConstants.Position;
            leftClipLine.Interactive = true;
            leftClipLine.Visible = false;
            leftClipLine.Rotation = Math.PI / 2.0;

            rightClipLine = new CogLine
            {
                Color = CogColorConstants.Yellow
            };
            rightClipLine.GraphicDOFEnable = CogLineDOFConstants.Position;
            rightClipLine.Interactive = true;
            rightClipLine.Visible = false;
            rightClipLine.Rotation = Math.PI / 2.0;

            // A 1×1 placeholder at the origin. Real bounds must be assigned before the ROI means
            // anything.
            Roi = new CogRectangle
            {
                X = 0,
                Y = 0,
                Width = 1
            };
            Roi.Height = 1;
            Roi.Interactive = true;
            Roi.GraphicDOFEnable = CogRectangleDOFConstants.All;
            Roi.Visible = false;

            stitchingTrainer = new BSStitchingTrainer();

            syncContext = SynchronizationContext.Current;
            systemInfo = infoWrapper;
            // A null info wrapper is what marks the document as virtual. Every other construction
            // is Real.
            documentType = systemInfo == null
                ? DeviceDocumentType.Virtual
                : DeviceDocumentType.Real;

            // Must run before the visibility assignments below, because those controls do not
            // exist until it has run.
            InitializeComponent();
            openImageButton.Visible = DeviceDocumentType == DeviceDocumentType.Virtual;
            SdsResultBox.Visible = DeviceDocumentType == DeviceDocumentType.Virtual;
            virtualLabel.Visible = DeviceDocumentType == DeviceDocumentType.Virtual;
            imageFileTool.Ran += OnImageToolRan;
            // DeviceType is read from systemInfo, so a virtual document builds its calibrator with
            // an empty device type.
            calibrator = new BSCalibrator(DeviceType);
            // When ConnectCamera returns a negative result, the constructor stops here. The device name
            // is blanked, the ROI, gap and clip handlers are never attached, and the clip lines
            // keep X = 0.
            if (ConnectCamera(backup, false, backupPath, mrsGroupName).Result < 0)
            {
                deviceNameLabel.Text = "";
                return;
            }

            // This is reached only after a successful connect, so the overlays can be edited but
            // their handlers stay detached after a failed one.
            deviceNameLabel.Text = DeviceName;
            Roi.DraggingStopped += MarkImageChanged;
            Roi.Changed += ClampRoiToImage;
            ConveyorBoundaryOne.Changed += OnGapLineChanged;
            ConveyorBoundaryTwo.Changed += OnGapLineChanged;
            // The clip lines are seeded before their Changed handlers are attached, so this first
            // placement does not run OnClipLineChanged or write back to the calibrator.
            leftClipLine.X = Calibrator.LeftClip;
            rightClipLine.X = Calibrator.RightClip;
            leftClipLine.Changed += OnClipLineChanged;
            rightClipLine.Changed += OnClipLineChanged;
        }

        /// <summary>
        /// Keeps the clip lines ordered, inside the sensor and on a 16-pixel grid. For example,
        /// with left X = 1000, right X = 40 and a sensor width of 1280, the lines are swapped to 40
        /// and 1000; then 40/16 = 2.5 rounds to 3, giving 48, and 1000/16 = 62.5 rounds to 63,
        /// giving 1008. Both values are then passed to the calibrator.
        /// </summary>
        private void OnClipLineChanged(object sender, CogChangedEventArgs e)
        {
            // Both handlers are detached first, because the X writes below raise Changed and would
            // otherwise call this method again recursively.
            leftClipLine.Changed -= OnClipLineChanged;
            rightClipLine.Changed -= OnClipLineChanged;
            if (leftClipLine.X > rightClipLine.X)
            {
                double from = leftClipLine.X;
                leftClipLine.X = rightClipLine.X;
                rightClipLine.X = from;
            }

            // Clamps to [0, sensor width], divides by 16, rounds halves away from zero and
            // multiplies back. A value of 1300 on a 1280-wide sensor clamps to 1280, which gives
            // 80 × 16 = 1280.
            leftClipLine.X = Math.Round(Math.Min(Math.Max(leftClipLine.X, 0), GetSensorWidth()) / 16.0,
                MidpointRounding.AwayFromZero) * 16d;

            rightClipLine.X = Math.Round(Math.Min(Math.Max(rightClipLine.X, 0), GetSensorWidth()) / 16.0,
                MidpointRounding.AwayFromZero) * 16d;

            // After the snapping both values are whole numbers, so the int casts do not truncate
            // anything.
            Calibrator.SetHorizontalBoundaries((int)leftClipLine.X, (int)rightClipLine.X);
            // Reattached only after all writes, so the next user drag is handled again.
            leftClipLine.Changed += OnClipLineChanged;
            rightClipLine.Changed += OnClipLineChanged;
        }

        /// <summary>
        /// A plain field accessor: assigning a camera here does not connect it or wire any events.
        /// </summary>
        public BSCamera Camera
        {
            get => activeCamera;
            set => activeCamera = value;
        }

        /// <summary>
        /// Any value other than Dynamic shows the static panel, and exactly one of the two panels
        /// is visible after a change.
        /// </summary>
        public DeviceDocumentMode Mode
        {
            get => this._mode;
            set
            {
                if (value == this._mode)
                {
                    return;
                }

                if (value == DeviceDocumentMode.Dynamic)
                {
                    this.dynamicPanel.Visible = true;
                    this.staticPanel.Visible = false;
                }
                else
                {
                    this.staticPanel.Visible = true;
                    this.dynamicPanel.Visible = false;
                }

                _mode = value;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no wrapper, when the wrapper has no SystemInfo, or
        /// when SystemInfo.Type is null.
        /// </summary>
        public string DeviceType
        {
            get
            {
                switch (systemInfo)
                {
                    case null:
                        return "";
                    default:
                        return systemInfo.SystemInfo?.Type ?? "";
                }
            }
        }

        public DeviceDocumentType DeviceDocumentType => documentType;

        /// <summary>
        /// A virtual document always counts as connected. A real one is connected only when a
        /// camera is assigned and that camera reports a connection.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                switch (this.DeviceDocumentType)
                {
                    case DeviceDocumentType.Virtual:
                        return true;
                    default:
                        switch (Camera)
                        {
                            case null:
                                return false;
                            default:
                                return Camera.IsConnected;
                        }
                }
            }
        }

        /// <summary>
        /// Also reads "Virtual Reader" for a real document that has no camera, or whose camera
        /// reports a null name.
        /// </summary>
        public string DeviceName => Camera?.DeviceName ?? "Virtual Reader";

        /// <summary>
        /// Prefers the connected camera's value; without a camera it falls back to BSConstants,
        /// keyed by DeviceType.
        /// </summary>
        private int GetSensorHeight()
        {
            BSCamera camera = Camera;
            return camera != null
                ? camera.SensorHeight
                : BSConstants.GetSensorHeight(DeviceType);
        }

        /// <summary>
        /// Used by OnClipLineChanged as the upper clamp for both clip lines.
        /// </summary>
        private int GetSensorWidth()
        {
            return Camera?.SensorWidth ?? BSConstants.GetSensorWidth(DeviceType);
        }

        public BSDirection Direction
        {
            // Without a camera, the direction reads as Unknown, and setting it is silently
            // ignored.
            get => Camera?.Direction ?? BSDirection.Unknown;
            set
            {
                switch (Camera)
                {
                    case null:
                        break;
                    case var _:
                        Camera.Direction = value;
                        break;
                }
            }
        }

        public BSCalibrator Calibrator => calibrator;

        public BSInstallationParameters InstallationParameters
        {
            get => installationParams;
            set => installationParams = value;
        }

        /// <summary>
        /// Only this class can change it; the setter is private.
        /// </summary>
        public bool UsingManualGap
        {
            get => manualGapEnabled;
            private set => manualGapEnabled = value;
        }

        public BSStitchingTrainer StitchingTrainer => stitchingTrainer;

        /// <summary>
        /// This is null when no camera is assigned.
        /// </summary>
        public BSStoredCameraSettings StoredCameraSettings => Camera?.StoredSettings;

        public string SdsResult
        {
            get => this.sdsResultText;
            set => this.sdsResultText = value;
        }

        /// <summary>
        /// The null check on display covers the time before InitializeComponent has created it.
        /// </summary>
        public bool HasImage => this.display?.Image != null;

        /// <summary>
        /// Returns true when no camera is assigned; otherwise it mirrors the camera's
        /// MrsImageReceivedEventSubscribed flag.
        /// </summary>
        internal bool CameraIsReady()
        {
            return Camera?.MrsImageReceivedEventSubscribed ?? true;
        }

        /// <summary>
        /// Lock-free add and remove: each step reads the current delegate, builds the combined or
        /// reduced delegate, and stores it only if the field still holds what was read; if another
        /// thread changed it in the meantime, the loop retries with the newer value.
        /// Delegate.Combine with a null list yields the handler alone, and removing the last
        /// handler yields null.
        /// </summary>
        public event EventHandler VisionToolRan
        {
            add
            {
                EventHandler current = visionToolRanHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref visionToolRanHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                EventHandler current = visionToolRanHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler removed = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref visionToolRanHandler, removed, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as VisionToolRan, on readerDisconnectedHandler.
        /// </summary>
        public event EventHandler ReaderDisconnected
        {
            add
            {
                EventHandler current = readerDisconnectedHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref readerDisconnectedHandler, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                EventHandler current = readerDisconnectedHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler removed = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref readerDisconnectedHandler, removed, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop, on the readerConnected field.
        /// </summary>
        public event EventHandler ReaderConnected
        {
            add
            {
                EventHandler current = readerConnected;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref readerConnected, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                EventHandler current = readerConnected;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler removed = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref readerConnected, removed, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap loop, on readerConnectionFailed; the event name keeps its
        /// lowercase "failed" as it stands.
        /// </summary>
        public event EventHandler ReaderConnectionfailed
        {
            add
            {
                EventHandler current = readerConnectionFailed;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref readerConnectionFailed, combined, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
            remove
            {
                EventHandler current = readerConnectionFailed;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler removed = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref readerConnectionFailed, removed, previous);
                }
                while (!ReferenceEquals(current, previous));
            }
        }
    }
}
