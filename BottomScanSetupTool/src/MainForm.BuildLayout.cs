/*
 * Builds the main window in code. Reader pages fill whatever space is left by a thumbnail strip,
 * the results group and a right-hand column. That column stacks the title, the hint, four groups
 * of buttons and inputs, warning labels, progress and links. Group sizes each group box to its
 * contents, and NewButton wires each button as it is made. Form-level key, closing and shown
 * handlers are attached last.
 */
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro.ColorTables;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static BottomScanCalibrator.BSConstants;

namespace BottomScanSetupTool
{
    public partial class MainForm
    {
        /// <summary>
        /// Set by BuildLayout to the form being built; building a second MainForm would replace it.
        /// </summary>
        internal static MainForm Instance;
        private bool isStaticCalibrationModeDone;
        private Button ToggleInputLinesButton;
        private Button StaticCalibrationButton;
        private Button SaveBackupRebootButton;
        private FlowLayoutPanel ProgressPanel;
        private FlowLayoutPanel rightMostAnchoringPanel;

        /// <summary>
        /// Reader pages fill the window, thumbnails run along the bottom, the angle results and a
        /// column of grouped controls sit on the right.
        /// </summary>
        private void BuildLayout()
        {
            Instance = this;
            // The container owns the style manager, so disposing the form's components disposes it
            // too.
            components = new Container();
            ScanWorker = new BackgroundWorker();
            styleManager = new StyleManager(components) { ManagerStyle = eStyle.Office2016, MetroColorParameters = new MetroColorGeneratorParameters(Color.White, Color.FromArgb(0, 120, 215)) };
            SuspendLayout();

            DevicePages = new System.Windows.Forms.TabControl { Dock = DockStyle.Fill };
            thumbnailPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 100, AutoScroll = true, BackColor = SystemColors.ControlLight };
            anglesDisplay = new SetupAnglesDisplay { Dock = DockStyle.Fill };
            ResultsGroup = new GroupBox { Dock = DockStyle.Right, Width = 510, Text = "Results" };
            ResultsGroup.Controls.Add(anglesDisplay);

            RollOptions = new RollToolOptions();
            RollOptionsItem = new ControlContainerItem { Name = "ContainerItem", Control = RollOptions, MenuVisibility = eMenuVisibility.VisibleAlways };
            // Without a split part any click on the button drops down the roll tool options.
            RollOptionsButton = new ButtonX { Text = "Roll tool options", ColorTable = eButtonColor.BlueWithBackground, FadeEffect = true };
            RollOptionsButton.SubItems.Add(RollOptionsItem);

            // Ranges and values are set before the handlers are attached, so they send nothing.
            ExposureUpDown = new NumericUpDown { Minimum = MinExposure_us, Value = DefaultExposure_us };
            ExposureUpDown.KeyPress += ExposureInputKeyPress;
            ExposureUpDown.ValueChanged += ExposureValueChanged;
            // Gain runs from 1 to 2 in steps of 0.1, is shown with two decimals and starts at 2.
            GainUpDown = new NumericUpDown { Maximum = 2, Minimum = 1, Value = 2, DecimalPlaces = 2, Increment = 0.1m };
            GainUpDown.KeyPress += GainInputKeyPress;
            GainUpDown.ValueChanged += GainValueChanged;
            DeviceList = new ListView { View = View.List, HideSelection = false, Height = 80 };

            TitleLabel = new Label { Text = "Bottom scan setup", Font = new Font(Font.FontFamily, 12f, FontStyle.Bold), Size = new Size(240, 26) };
            HintLabel = new Label { Text = "Edit devices, go static, run the tools, run, then train.", Size = new Size(240, 32) };
            RollToleranceLabel = new Label { Text = "Conveyor roll out of tolerance", ForeColor = Color.Red, Visible = false, Size = new Size(240, 20) };
            InstructionLabel = new Label { Text = "Level the conveyor and run the roll tool again.", ForeColor = Color.Red, Visible = false, Size = new Size(240, 32) };
            ProgressPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            AdvancedSettingsLink = new LinkLabel { Text = "Advanced device settings", Visible = false, AutoSize = true };
            AdvancedSettingsLink.LinkClicked += OnAdvancedSettingsLinkClicked;
            OutputFolderLink = new LinkLabel { Text = "Open output folder", AutoSize = true };
            OutputFolderLink.LinkClicked += (s, e) => OpenOutputFolderInBackground();

            // WrapContents off keeps everything in one column, and AutoScroll lets that column
            // scroll when the window is too short for every group.
            rightMostAnchoringPanel = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 262, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            // The array order is the top-to-bottom order in the column; each Group call fills and
            // sizes its box before the box is added here.
            rightMostAnchoringPanel.Controls.AddRange(new Control[]
            {
                TitleLabel, HintLabel,
                Group(SetupGroup = new GroupBox(), "Setup",
                    EditDevicesButton = NewButton("Edit devices", OnEditDevicesClick),
                    InstallationParametersButton = NewButton("Installation parameters", EditInstallationParameters),
                    ReportInfoButton = NewButton("Report info", OnEditReportInfoClicked),
                    DeviceList),
                Group(CameraGroup = new GroupBox(), "Exposure (us) and gain",
                    ExposureUpDown, GainUpDown),
                Group(StaticSetupGroup = new GroupBox(), "Static setup",
                    GoStaticButton = NewButton("Go static", OnGoStaticClicked),
                    AcquireButton = NewButton("Acquire", AcquireFirstDocument),
                    PerspectiveButton = NewButton("Perspective", OnPerspectiveClicked),
                    RollButton = NewButton("Roll", OnRollClicked),
                    RollOptionsButton,
                    RunButton = NewButton("Run", OnRunClicked),
                    StaticCalibrationButton = NewButton("Static calibration mode", OnStaticCalibrationModeClicked),
                    CaptureBothSidesButton = NewButton("Capture both sides", OnStartStaticScan)),
                Group(DynamicSetupGroup = new GroupBox(), "Dynamic setup and readers",
                    TrainButton = NewButton("Train", OnTrainClicked),
                    BackupAllButton = NewButton("Backup all", OnBackupAllClicked),
                    SaveBackupRebootButton = NewButton("Save, backup and reboot", (s, e) => BackUpAll(true, true)),
                    ToggleInputLinesButton = NewButton("Toggle input lines", OnToggleInputLinesClicked)),
                RollToleranceLabel, InstructionLabel, ProgressPanel, AdvancedSettingsLink, OutputFolderLink,
                ExitButton = NewButton("Exit", (s, e) => Close())
            });
            // Exit sits in the column rather than in a group, so Group never sized it; this gives
            // it the 240 width of the group boxes.
            ExitButton.Size = new Size(240, 28);

            // WinForms docks from the last control in the collection back to the first. The right
            // column therefore claims the far right, and the results group sits to its left. The
            // thumbnail strip spans only the width that remains, and the device pages fill the
            // rest. Reordering this array changes which panel gets the full height.
            Controls.AddRange(new Control[] { DevicePages, thumbnailPanel, ResultsGroup, rightMostAnchoringPanel });
            Text = "Bottom Scan Setup Tool";
            Icon = Properties.Resources.Icon;
            ClientSize = new Size(1380, 860);
            StartPosition = FormStartPosition.CenterScreen;
            // Lets the form see KeyDown before the focused control, so the help toggle key works
            // wherever focus is.
            KeyPreview = true;
            KeyDown += OnHelpToggleKeyDown;
            FormClosing += OnFormClosing;
            // The first installation parameters and report info are asked once the window shows.
            Shown += OnFormShown;
            // Passing false skips an immediate layout pass; the docked positions are worked out on
            // the next layout, such as when the form is first shown.
            ResumeLayout(false);
        }

        private static Button NewButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Stacks the controls down the group box, one full-width row each.
        /// </summary>
        private static GroupBox Group(GroupBox group, string text, params Control[] controls)
        {
            // The starting height of 22 leaves room for the caption. Example: three buttons of the
            // default height 23 land at y 22, 49 and 76, the box grows to 103, and the final 6
            // makes it 109. Rows are 224 wide at x 8, centred in the 240-wide box.
            group.Text = text;
            group.Size = new Size(240, 22);
            foreach (Control control in controls)
            {
                // The control's height is read as it stands, so it must have its final height
                // before it is passed in.
                control.SetBounds(8, group.Height, 224, control.Height);
                group.Height += control.Height + 4;
                group.Controls.Add(control);
            }
            group.Height += 6;
            return group;
        }
    }
}
