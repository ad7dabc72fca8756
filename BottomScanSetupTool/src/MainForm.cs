/*
 * The main window of a setup tool, driven by a small state machine: assigning ApplicationState
 * runs UpdateStateUi, which picks one of four Apply…State methods to enable or disable buttons and
 * numeric controls and to swap some captions. The constructor builds the layout, themes the
 * buttons, enters the nothing-in-progress state and sets the exposure and gain ranges. It then
 * runs a background load task behind a modal splash screen and reacts to the type of exception
 * that task returns. Device documents are held one per tab page, and Documents, Calibrators and
 * CurrentCameraSettings rebuild their lists from the tabs on every read. On closing, the report
 * may be saved, every document is cleaned up and the application exits.
 */
using BottomScanCalibrator;
using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Discovery;
using Cognex.DataMan.SDK.Utils;
using Cognex.VisionPro;
using Cognex.VisionPro.CalibFix;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.ImageFile;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static BottomScanCalibrator.BSConstants;

namespace BottomScanSetupTool
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Passed to SaveReportHtml when the user closes the window while IsDirty is false.
        /// </summary>
        private readonly ReportData Report = new ReportData();
        private readonly ChangedSettingsDialog SettingsDialog = new ChangedSettingsDialog();
        private string ResolutionText = "";

        private readonly Dictionary<string, Dictionary<string, string>> CalibrationValueCache = new Dictionary<string, Dictionary<string, string>>();

        private BackgroundWorker LoadWorker;
        private int RetryCount;

        private BSInstallationParameters installationParameters;

        private bool GrabFailed;
        private bool HasConnectedReaders;
        private bool HasEnteredStaticState;

        private List<BSSystemInfoWrapper> SystemInfos = new List<BSSystemInfoWrapper>();
        private WaitingDialog WaitDialog;
        /// <summary>
        /// With an initial count of 1 and a maximum of 1, the first waiter passes at once and only
        /// one holder can be inside at a time.
        /// </summary>
        private readonly SemaphoreSlim ReadySignal = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Read once, on the thread that constructs the form.
        /// </summary>
        private readonly SynchronizationContext UiContext = SynchronizationContext.Current;
        /// <summary>
        /// Starts at DefaultExposure_us and is copied into ExposureUpDown, so it must lie between
        /// MinExposure_us and DefaultMaxExposure_us.
        /// </summary>
        private int CurrentExposure = DefaultExposure_us;
        private double CurrentGain = 2.0;
        private string ReportFilePath = "";
        /// <summary>
        /// Cleared on entering the readers-connected or static state. While it is true, a user
        /// close skips saving the report.
        /// </summary>
        private bool IsDirty;
        private bool UseManualGap;
        /// <summary>
        /// Set once in the constructor, before the layout is built.
        /// </summary>
        private readonly string DataFolderPath;

        private AppState applicationState;

        private MeasurementSystem measurementUnits;

        private IContainer components;
        private ButtonX RollOptionsButton;
        private BackgroundWorker ScanWorker;
        private Button GoStaticButton;
        private Button AcquireButton;
        private Button InstallationParametersButton;
        private Button EditDevicesButton;
        private Button RunButton;
        private Button BackupAllButton;
        private Button PerspectiveButton;
        private Button RollButton;
        private Button CaptureBothSidesButton;
        private Button TrainButton;
        private GroupBox SetupGroup;
        private GroupBox CameraGroup;
        private GroupBox ResultsGroup;
        private Label RollToleranceLabel;
        private Label InstructionLabel;
        private ListView DeviceList;
        private LinkLabel AdvancedSettingsLink;
        private NumericUpDown ExposureUpDown;
        private NumericUpDown GainUpDown;
        private SetupAnglesDisplay anglesDisplay;
        private System.Windows.Forms.TabControl DevicePages;
        private ControlContainerItem RollOptionsItem;
        private RollToolOptions RollOptions;
        private GroupBox StaticSetupGroup;
        private Label TitleLabel;
        private Label HintLabel;
        private FlowLayoutPanel thumbnailPanel;
        private GroupBox DynamicSetupGroup;
        private Button ReportInfoButton;
        private Button ExitButton;
        private LinkLabel OutputFolderLink;
        private StyleManager styleManager;

        public AppState ApplicationState
        {
            get
            {
                return applicationState;
            }
            set
            {
                // Assigning the same value again still reapplies the control states.
                applicationState = value;
                UpdateStateUi(applicationState);
            }
        }

        private void UpdateStateUi(AppState state)
        {
            // A value not listed below leaves every control as it was.
            switch (state)
            {
                case AppState.NothingInProgress:
                    ApplyNothingInProgressState();
                    break;
                case AppState.ReadersConnected:
                    ApplyReadersConnectedState();
                    break;
                case AppState.StaticInProgress:
                    ApplyStaticInProgressState();
                    break;
                case AppState.DynamicInProgress:
                    ApplyDynamicInProgressState();
                    break;
            }
        }

        /// <summary>
        /// The dynamic and static states share the same enabled set except the capture-both-sides
        /// button, which is enabled only in the static state.
        /// </summary>
        private void ApplyDynamicInProgressState()
        {
            RollButton.Text = ResourceStrings.StringLookup.GetString(13786);
            GoStaticButton.Enabled = false;
            AcquireButton.Enabled = true;
            PerspectiveButton.Enabled = true;
            RollButton.Enabled = true;
            BackupAllButton.Enabled = false;
            RollOptionsButton.Enabled = false;
            ExposureUpDown.Enabled = false;
            GainUpDown.Enabled = false;
            RunButton.Enabled = false;
            // This caption is set on every entry here, unlike the static state, which sets its own
            // caption only once.
            TrainButton.Text = ResourceStrings.StringLookup.GetString(13838);
            TrainButton.Enabled = true;
            CaptureBothSidesButton.Enabled = false;
            // Exit is enabled here. The static state never touches ExitButton, so there it keeps
            // whatever the previous state left.
            ExitButton.Enabled = true;
        }

        /// <summary>
        /// The train button caption is changed only on the first entry into this state;
        /// HasEnteredStaticState then stays true, so later entries keep whatever caption the button
        /// has.
        /// </summary>
        private void ApplyStaticInProgressState()
        {
            IsDirty = false;
            GoStaticButton.Enabled = false;
            AcquireButton.Enabled = true;
            PerspectiveButton.Enabled = true;
            RollButton.Enabled = true;
            RollButton.Text = ResourceStrings.StringLookup.GetString(13786);
            BackupAllButton.Enabled = false;
            RollOptionsButton.Enabled = false;
            ExposureUpDown.Enabled = false;
            GainUpDown.Enabled = false;
            RunButton.Enabled = false;
            TrainButton.Enabled = true;
            CaptureBothSidesButton.Enabled = true;
            if (!HasEnteredStaticState)
            {
                TrainButton.Text = ResourceStrings.StringLookup.GetString(13892);
                HasEnteredStaticState = true;
            }
        }

        /// <summary>
        /// The roll button caption is swapped only the first time readers are connected;
        /// HasConnectedReaders stays true afterwards.
        /// </summary>
        private void ApplyReadersConnectedState()
        {
            // RunButton and ExitButton are not set here and keep their previous enabled state.
            IsDirty = false;
            GoStaticButton.Enabled = true;
            AcquireButton.Enabled = true;
            PerspectiveButton.Enabled = true;
            RollButton.Enabled = true;
            BackupAllButton.Enabled = true;
            RollOptionsButton.Enabled = true;
            ExposureUpDown.Enabled = true;
            GainUpDown.Enabled = true;
            TrainButton.Enabled = true;
            TrainButton.Text = ResourceStrings.StringLookup.GetString(13838);
            CaptureBothSidesButton.Enabled = false;
            if (!HasConnectedReaders)
            {
                HasConnectedReaders = true;
                RollButton.Text = ResourceStrings.StringLookup.GetString(13950);
            }
        }

        /// <summary>
        /// Disables every action control, Exit included, and leaves all captions unchanged.
        /// </summary>
        private void ApplyNothingInProgressState()
        {
            GoStaticButton.Enabled = false;
            AcquireButton.Enabled = false;
            PerspectiveButton.Enabled = false;
            RollButton.Enabled = false;
            BackupAllButton.Enabled = false;
            RollOptionsButton.Enabled = false;
            ExposureUpDown.Enabled = false;
            GainUpDown.Enabled = false;
            RunButton.Enabled = false;
            TrainButton.Enabled = false;
            CaptureBothSidesButton.Enabled = false;
            ExitButton.Enabled = false;
        }

        public MainForm()
        {
            // The folder is the user's Personal folder joined with three segments looked up from
            // the resource strings.
            DataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ResourceStrings.StringLookup.GetString(12622), ResourceStrings.StringLookup.GetString(12638), ResourceStrings.StringLookup.GetString(14006));

            // Must run before anything below, because the ApplicationState setter and the range
            // setup dereference controls that BuildLayout creates.
            BuildLayout();
            DoubleBuffered = true;
            ApplyButtonTheme();

            ApplicationState = AppState.NothingInProgress;

            // Taken after layout, so the window cannot be resized smaller than its initial size.
            MinimumSize = Size;

            // Maximum and Minimum are set before Value. NumericUpDown throws
            // ArgumentOutOfRangeException for a value outside the current range.
            ExposureUpDown.Maximum = DefaultMaxExposure_us;
            ExposureUpDown.Minimum = MinExposure_us;
            ExposureUpDown.Value = CurrentExposure;

            GainUpDown.Maximum = 2;
            GainUpDown.Minimum = 1;
            // CurrentGain 2.0 is cast to decimal and equals the maximum of the 1 to 2 range.
            GainUpDown.Value = (decimal)CurrentGain;

            // The load starts before the splash appears. The splash receives the task, and
            // ShowDialog blocks here until the splash closes.
            Task<Exception> loadTask = Task.Run<Exception>(DelegateCache.Instance.RunPerspectiveToolSafely);
            using (SplashScreen splash = new SplashScreen(loadTask))
            {
                splash.ShowDialog();
            }

            // The task returns its error as a result rather than throwing it, so null means the
            // load succeeded and construction ends normally.
            if (loadTask.Result == null)
                return;

            // This is an exact type comparison, so a subclass of either exception type below does
            // not match.
            Type errorType = loadTask.Result.GetType();
            if (errorType == typeof(FileNotFoundException))
            {
                MessageBox.Show((string)GetResourceString(14024) + Environment.NewLine + (string)GetResourceString(14102), (string)GetResourceString(14318), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // The exception propagates out of the constructor, so the form is never created.
                throw loadTask.Result;
            }

            // Any other exception type is neither shown nor rethrown, and construction completes
            // normally.
            if (errorType == typeof(CogSecurityViolationException))
            {
                // Yes keeps the form and disables three controls through ResetControls. No closes
                // the form.
                if (MessageBox.Show((string)GetResourceString(14348), (string)GetResourceString(14670), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    ResetControls();
                }
                else
                {
                    Close();
                }
            }
        }

        private void ApplyButtonTheme()
        {
            // The cast throws InvalidCastException if the global renderer is not an
            // Office2007Renderer. The table comes from the global renderer, so these edits affect
            // every button drawn with the BlueWithBackground scheme, not only this form's buttons.
            Office2007ButtonItemColorTable colorTable = ((Office2007Renderer)GlobalManager.Renderer).ColorTable.ButtonItemColors[Enum.GetName(typeof(eButtonColor), eButtonColor.BlueWithBackground)];

            Color defaultBackground = Color.FromArgb(255, 225, 225, 225);
            Color mouseOverBackground = Color.FromArgb(255, 229, 241, 251);
            Color mouseOverBorder = Color.FromArgb(255, 0, 120, 215);
            Color pressedBackground = Color.FromArgb(255, 204, 228, 247);
            Color pressedBorder = Color.FromArgb(255, 0, 84, 153);
            Color disabledBackground = Color.FromArgb(255, 204, 204, 204);
            Color disabledBorder = Color.FromArgb(255, 191, 191, 191);

            // For each visual state, the top and bottom backgrounds are cleared and a
            // single-colour Background is set.
            colorTable.Default.Background = new LinearGradientColorTable(defaultBackground);
            colorTable.Default.TopBackground = null;
            colorTable.Default.BottomBackground = null;
            colorTable.Default.Text = SystemColors.ControlText;

            colorTable.MouseOver.TopBackground = null;
            colorTable.MouseOver.BottomBackground = null;
            colorTable.MouseOver.Background = new LinearGradientColorTable(mouseOverBackground);
            colorTable.MouseOver.OuterBorder = new LinearGradientColorTable(mouseOverBorder);
            colorTable.MouseOver.InnerBorder = new LinearGradientColorTable(Color.Transparent);
            colorTable.MouseOver.Text = SystemColors.ControlText;

            colorTable.Pressed.TopBackground = null;
            colorTable.Pressed.BottomBackground = null;
            colorTable.Pressed.Background = new LinearGradientColorTable(pressedBackground);
            colorTable.Pressed.OuterBorder = new LinearGradientColorTable(pressedBorder);
            // The pressed and disabled states get a one-pixel outer border. The default state gets
            // no border colour here.
            colorTable.Pressed.OuterBorderWidth = 1;
            colorTable.Pressed.InnerBorder = new LinearGradientColorTable(Color.Transparent);
            colorTable.Pressed.Text = SystemColors.ControlText;

            colorTable.Disabled.TopBackground = null;
            colorTable.Disabled.BottomBackground = null;
            colorTable.Disabled.Background = new LinearGradientColorTable(disabledBackground);
            colorTable.Disabled.OuterBorder = new LinearGradientColorTable(disabledBorder);
            colorTable.Disabled.OuterBorderWidth = 1;
            colorTable.Disabled.InnerBorder = new LinearGradientColorTable(Color.Transparent);
            colorTable.Disabled.Text = SystemColors.GrayText;
        }

        /// <summary>
        /// Disables only these three controls and leaves the rest as the current state set them.
        /// </summary>
        private void ResetControls()
        {
            BackupAllButton.Enabled = false;
            RollOptionsButton.Enabled = false;
            CaptureBothSidesButton.Enabled = false;
        }

        /// <summary>
        /// Rebuilt on every read, with one calibrator per document in tab order.
        /// </summary>
        private List<BSCalibrator> Calibrators
        {
            get
            {
                return Documents.Select(DelegateCache.Instance.GetCalibrator).ToList();
            }
        }

        /// <summary>
        /// The delegate picks one control from each tab, and Cast throws InvalidCastException if
        /// that control is not a DeviceDocument.
        /// </summary>
        private List<DeviceDocument> Documents
        {
            get
            {
                // With no tabs, a fresh empty list is returned, so callers can iterate without a
                // null check.
                if (DevicePages.TabPages.Count <= 0)
                    return new List<DeviceDocument>();

                return DevicePages.TabPages.Cast<TabPage>().ToList().Select(DelegateCache.Instance.GetFirstTabControl).Cast<DeviceDocument>().ToList();
            }
        }

        public List<BSStoredCameraSettings> CurrentCameraSettings
        {
            get
            {
                // A new list is built on each read, so changes to it do not alter the documents.
                return Documents.Select(DelegateCache.Instance.GetStoredCameraSettings).ToList();
            }
        }

        private MeasurementSystem Units
        {
            get
            {
                return measurementUnits;
            }
            set
            {
                measurementUnits = value;
            }
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user-initiated close saves the report. Closes from Application.Exit, shutdown
            // or other reasons skip it.
            if (e.CloseReason == CloseReason.UserClosing && !IsDirty)
            {
                SaveReportHtml(Report);
            }

            // Cleanup runs for every close reason, whether or not the report was saved.
            foreach (var document in Documents)
            {
                document.Cleanup();
            }

            // Exit is called from inside the closing handler, which ends the whole message loop
            // and not just this form. The handler is detached first: Exit raises FormClosing again.
            FormClosing -= OnFormClosing;
            // Exit is called from inside the closing handler, which ends the whole message loop
            // and not just this form.
            Application.Exit();
        }

        private static string JoinStrings(IEnumerable<string> values)
        {
            // Each value gets the prefix from AddPrefix, and the results are joined with no
            // separator, so two values a and b give prefix(a) followed by prefix(b). An empty
            // sequence yields an empty string.
            return string.Join("", values.Select(DelegateCache.Instance.AddPrefix));
        }
    }
}
