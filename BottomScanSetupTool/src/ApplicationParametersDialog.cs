/*
 * Lets the user edit one BSInstallationParameters object, which stores lengths in millimetres,
 * speed in m/s and resolution in dots per millimetre, while showing those values in metric or
 * imperial units. The constructor seeds default parameters, fills the input-type and
 * encoder-resolution lists, and loads the values into the controls. SetMetric and SetImperial
 * convert the text in four text boxes in place, and the measurementSystem field records which
 * units those boxes currently show. SaveChanges switches the display to metric, writes every
 * control back into the same parameters object, and then restores the units the user was viewing.
 */
using BottomScanCalibrator;
using static BottomScanCalibrator.EncoderUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public partial class ApplicationParametersDialog : Form
    {
        /// <summary>
        /// Enum values in declaration order; the encoder-resolution combo box is filled from this
        /// same list, so a combo index maps directly back to an enum value here.
        /// </summary>
        private readonly List<EncoderResolution> encoderResolutions;

        /// <summary>
        /// Records which units the four convertible text boxes are showing right now. SetMetric and
        /// SetImperial read nothing from it and convert the text every time they run, so this field
        /// is what callers check to avoid converting a value twice.
        /// </summary>
        private MeasurementSystem measurementSystem;
        /// <summary>
        /// The object that the controls load from and SaveChanges writes into.
        /// </summary>
        private BSInstallationParameters currentParameters;

        private System.ComponentModel.IContainer components;
        private Label beltSpeedUnitLabel;
        private ToolTip toolTip;
        private Label maxCodeLengthUnitLabel;
        private Label beltSpeedLabel;
        private TextBox beltSpeedTextBox;
        private Label maxCodeLengthLabel;
        private TextBox maxCodeLengthTextBox;
        private TextBox targetResolutionTextBox;
        private Label targetResolutionLabel;
        private TextBox mrsGroupNameTextBox;
        private Label mrsGroupNameLabel;
        private TextBox triggerSourceDistanceTextBox;
        private Label triggerSourceDistanceLabel;
        private Label targetResolutionUnitLabel;
        private Label triggerSourceDistanceUnitLabel;
        private Button okButton;
        private Button loadButton;
        private ErrorProvider errorProvider;
        private Label firstTimeNoteLabel;
        private ComboBox inputTypeComboBox;
        private Label inputTypeLabel;
        private PictureBox downstreamDiagram;
        private PictureBox upstreamDiagram;
        private ComboBox modelComboBox;
        private Label triggerOnDelayUnitLabel;
        private Label triggerOnDelayLabel;
        private TextBox masterTriggerOnDelayTextBox;
        private GroupBox triggerGroupBox;
        private Label loadParametersLabel;
        private GroupBox measurementGroupBox;
        private GroupBox directionGroupBox;
        private RadioButton downstreamRadioButton;
        private Label downstreamLabel;
        private Label directionHintLabel;
        private RadioButton upstreamRadioButton;
        private GroupBox unitsGroupBox;
        private RadioButton metricRadioButton;
        private RadioButton imperialRadioButton;
        private Button cancelButton;
        private Label triggerOffDelayUnitLabel;
        private TextBox masterTriggerOffDelayTextBox;
        private Label triggerOffDelayLabel;
        private Label encoderResolutionLabel;
        private Label exposureLabel;
        private Label customExposureUnitLabel;
        private Label encoderResolutionUnitLabel;
        private ComboBox encoderResolutionComboBox;
        private ComboBox exposureComboBox;
        private Label customExposureLabel;
        private TextBox customExposureTextBox;
        private TableLayoutPanel mainLayoutPanel;
        private TableLayoutPanel measurementLayoutPanel;
        private TableLayoutPanel unitsLayoutPanel;
        private Label saveParametersLabel;
        private Button saveButton;
        private FlowLayoutPanel parametersFlowPanel;
        private TableLayoutPanel buttonLayoutPanel;
        private Panel contentPanel;
        private GroupBox checkerboardGroupBox;
        private TableLayoutPanel checkerboardLayoutPanel;
        private Label boardWidthUnitLabel;
        private Label boardHeightUnitLabel;
        private Label gridPitchUnitLabel;
        private Label boardWidthLabel;
        private Label boardHeightLabel;
        private Label codeBlockSizeUnitLabel;
        private Label codePitchUnitLabel;
        private Label gridPitchLabel;
        private Label codeBlockSizeLabel;
        private Label calibrationNoteLabel;
        private NumericUpDown boardWidthUpDown;
        private NumericUpDown checkerboardHeightUpDown;
        private NumericUpDown gridPitchUpDown;
        private NumericUpDown codeBlockSizeUpDown;
        private NumericUpDown codePitchUpDown;
        private ComboBox calibrationBoardComboBox;
        private Label checkerboardTypeLabel;

        /// <summary>
        /// With firstTime set, the Cancel button is hidden, so the user has no Cancel button to
        /// leave the dialog.
        /// </summary>
        public ApplicationParametersDialog(bool firstTime = false)
        {
            encoderResolutions = Enum.GetValues(typeof(EncoderResolution)).Cast<EncoderResolution>().ToList();

            // Assigned before InitializeComponent and LoadParametersIntoControls because
            // LoadParametersIntoControls reads InstallationParameters.
            currentParameters = new BSInstallationParameters
            {
                TargetResolution_dpmm = BSConstants.DM474TargetDpmm,
                TargetResolutionThreshold_dpi = 2,
                BeltSpeed_mps = BSConstants.DM474DefaultBeltSpeed,
                MaxCodeLength_mm = 140,
                MasterTriggerOnDelay_mm = 0,
                MasterTriggerOffDelay_mm = 0,
                MeasuredTriggerSourceDistance_mm = 0,
                MRSGroupName = BSConstants.MRSGroupName,
                InputType = BSInputType.Input0,
                Direction = BSDirection.Upstream,
                SetupMode = BSSetupMode.NewSystem,

                CalibrationCheckerboard = new CalibrationCheckerBoard()
            };

            // Runs before the DataSource and SelectedIndex assignments below, because those
            // controls do not exist until it has run.
            InitializeComponent();

            inputTypeComboBox.DataSource = new List<BSInputType>() { BSInputType.Input0, BSInputType.Input1, BSInputType.Input2, BSInputType.Input3 };

            // The labels keep the order of encoderResolutions, which lets SelectedIndex convert to
            // and from an EncoderResolution by plain list indexing.
            encoderResolutionComboBox.DataSource = encoderResolutions.Select(x => x.GetLabel()).ToList();

            LoadParametersIntoControls();

            if (firstTime)
            {
                cancelButton.Visible = false;

                // This sets only the field and does not call SetMetric, so the text boxes and unit
                // labels keep whatever LoadParametersIntoControls left in them.
                measurementSystem = MeasurementSystem.Metric;
            }
        }

        /// <summary>
        /// The getter returns the live object, not a copy, so the caller sees the edits SaveChanges
        /// makes.
        /// </summary>
        public BSInstallationParameters InstallationParameters
        {
            get { return currentParameters; }
            private set { currentParameters = value; }
        }

        /// <summary>
        /// Switches the displayed units to the requested system before the dialog opens, and checks
        /// the matching radio button to match.
        /// </summary>
        public DialogResult ShowDialog(bool showFirstTimeNote, MeasurementSystem measurementSystem)
        {
            firstTimeNoteLabel.Visible = showFirstTimeNote;

            // The conversion runs only when the system differs, because running SetMetric on text
            // that is already metric would multiply millimetres by 25.4 again.
            if (measurementSystem != this.measurementSystem)
            {
                switch (measurementSystem)
                {
                    case MeasurementSystem.Metric:
                        SetMetric();
                        metricRadioButton.Checked = true; break;
                    case MeasurementSystem.Imperial:
                        SetImperial();
                        imperialRadioButton.Checked = true; break;
                }
            }

            return ShowDialog();
        }

        /// <summary>
        /// Stores the caller's object itself, so a later SaveChanges writes directly into the
        /// appParams instance that was passed in.
        /// </summary>
        public void UpdateParameters(BSInstallationParameters appParams)
        {
            InstallationParameters = appParams;
           
            LoadParametersIntoControls();
        }

        /// <summary>
        /// Fills every control from InstallationParameters. The stored values are metric, so the
        /// unit labels are switched to metric first, the values are written, and the display is
        /// converted back to imperial if that is what was showing before.
        /// </summary>
        private void LoadParametersIntoControls()
        {
            var oldMeasurementSystem = measurementSystem;

            // Used here for its unit labels and the measurementSystem field. Any text it converts
            // is overwritten by the stored values on the next lines.
            SetMetric();

            inputTypeComboBox.SelectedItem = InstallationParameters.InputType;

            maxCodeLengthTextBox.Text = InstallationParameters.MaxCodeLength_mm.ToString();
            beltSpeedTextBox.Text = InstallationParameters.BeltSpeed_mps.ToString();
            targetResolutionTextBox.Text = InstallationParameters.TargetResolution_dpmm.ToString();
            mrsGroupNameTextBox.Text = InstallationParameters.MRSGroupName;
            // The trigger on and off delay boxes are not touched by SetMetric or SetImperial, so
            // they always show millimetres.
            masterTriggerOnDelayTextBox.Text = InstallationParameters.MasterTriggerOnDelay_mm.ToString();
            masterTriggerOffDelayTextBox.Text = InstallationParameters.MasterTriggerOffDelay_mm.ToString();
            triggerSourceDistanceTextBox.Text = InstallationParameters.MeasuredTriggerSourceDistance_mm.ToString();
            downstreamRadioButton.Checked = InstallationParameters.Direction == BSDirection.Downstream;
            upstreamRadioButton.Checked = InstallationParameters.Direction == BSDirection.Upstream;

            // The three predefined boards match the first three combo entries in this order. Any
            // other board selects the final entry.
            if (InstallationParameters.CalibrationCheckerboard == BSConstants.CalibrationBoard_4Camera)
            {
                calibrationBoardComboBox.SelectedIndex = 0;
            }
            else if (InstallationParameters.CalibrationCheckerboard == BSConstants.CalibrationBoard_5Camera)
            {
                calibrationBoardComboBox.SelectedIndex = 1;
            }
            else if (InstallationParameters.CalibrationCheckerboard == BSConstants.CalibrationBoard_6Camera)
            {
                calibrationBoardComboBox.SelectedIndex = 2;
            }
            else // Custom
            {
                calibrationBoardComboBox.SelectedIndex = calibrationBoardComboBox.Items.Count - 1;
            }

            SetCheckerboardControlsFromConfig();

            // An exposure of 0 selects the first entry and leaves the custom box empty. Any other
            // value selects the second entry and puts the number in the custom box.
            exposureComboBox.SelectedIndex = InstallationParameters.Exposure == 0 ? 0 : 1;
            customExposureTextBox.Text = InstallationParameters.Exposure == 0 ? "" : InstallationParameters.Exposure.ToString();
            // IndexOf returns -1 when EncoderResolution is not in the list.
            encoderResolutionComboBox.SelectedIndex = encoderResolutions.IndexOf(InstallationParameters.EncoderResolution);
            // SetImperial converts the metric values just loaded, so on reopen the user sees the
            // same units as before.
            if (oldMeasurementSystem == MeasurementSystem.Imperial)
            {
                SetImperial();
            }

            var targetResolution = InstallationParameters.TargetResolution_dpmm;
            // An exact double comparison: a resolution equal to the DM474 constant selects index
            // 0, one equal to the DM475 constant selects index 1, and anything else selects index
            // 2.
            modelComboBox.SelectedIndex = targetResolution == BSConstants.DM474TargetDpmm ? 0 : targetResolution == BSConstants.DM475TargetDpmm ? 1 : 2;

            // Raises the Validating events of the child controls against the newly loaded text, in
            // the displayed units, so errorProvider state matches before SaveChanges checks it.
            ValidateChildren();
        }

        /// <summary>
        /// Copies the checkerboard dimensions into the numeric controls. Assigning a value outside
        /// a control's Minimum/Maximum throws.
        /// </summary>
        private void SetCheckerboardControlsFromConfig()
        {
            codePitchUpDown.Value = 
                InstallationParameters.CalibrationCheckerboard.CodePitch;

            gridPitchUpDown.Value = 
                (decimal) InstallationParameters.CalibrationCheckerboard.GridPitch;

            boardWidthUpDown.Value = 
                InstallationParameters.CalibrationCheckerboard.Width;

            boardHeightUpDown.Value = 
                InstallationParameters.CalibrationCheckerboard.Height;
            
            codeBlockSizeUpDown.Value = 
                InstallationParameters.CalibrationCheckerboard.CodeBlockSize;
        }        

        /// <summary>
        /// Converts the displayed metric text to imperial: lengths in inches, belt speed in ft/min,
        /// resolution in dpi. Each value is parsed with the current culture.
        /// </summary>
        private void SetImperial()
        {
            measurementSystem = MeasurementSystem.Imperial;

            // Max code length
            double lengthInMillimetres;
            string maxCodeLengthAsInches;
            // Text that does not parse is left exactly as typed, so validation can still flag it
            // after the switch.
            if (double.TryParse(maxCodeLengthTextBox.Text, out lengthInMillimetres))
            {
                // For example, 140 mm / 25.4 = 5.5118 in; four places bring the millimetres back
                // unchanged.
                maxCodeLengthAsInches = System.Math.Round(lengthInMillimetres / 25.4, 4).ToString();
            }
            else
            {
                maxCodeLengthAsInches = maxCodeLengthTextBox.Text;
            }

            maxCodeLengthTextBox.Text = maxCodeLengthAsInches;
            maxCodeLengthUnitLabel.Text = "in";

            // Belt speed
            double beltSpeedInMetresPerSecond;
            string beltSpeedAsImperial;
            if (double.TryParse(beltSpeedTextBox.Text, out beltSpeedInMetresPerSecond))
            {
                // m/s to ft/min: for example, 3 m/s / 0.00508 = 590.55 ft/min. Rounding to two
                // places means repeated unit switches can drift the stored value slightly.
                beltSpeedAsImperial = System.Math.Round(beltSpeedInMetresPerSecond / 0.00508, 2).ToString();
            }
            else
            {
                beltSpeedAsImperial = beltSpeedTextBox.Text;
            }

            beltSpeedTextBox.Text = beltSpeedAsImperial;
            beltSpeedUnitLabel.Text = "ft/min";

            // Target resolution
            double resolutionInDotsPerMillimetre;
            string resolutionAsImperial;
            if (double.TryParse(targetResolutionTextBox.Text, out resolutionInDotsPerMillimetre))
            {
                // Multiplies by the shared resolution factor and rounds to two places, and
                // SetMetric divides by the same factor. Both directions round to two places, so
                // repeated switches can shift the value in its last digits.
                resolutionAsImperial = System.Math.Round(resolutionInDotsPerMillimetre * BSConstants.ResolutionConversionParam, 2).ToString();
            }
            else
            {
                resolutionAsImperial = targetResolutionTextBox.Text;
            }

            targetResolutionTextBox.Text = resolutionAsImperial;
            targetResolutionUnitLabel.Text = "dpi";

            // Trigger source to camera 1 distance
            double mtsDistanceInMillimetres;
            string mtsDistanceAsImperial;
            if (double.TryParse(triggerSourceDistanceTextBox.Text, out mtsDistanceInMillimetres))
            {
                // The same inch conversion as the maximum code length, kept to four places so the
                // two-place millimetre value comes back on return.
                mtsDistanceAsImperial = System.Math.Round(mtsDistanceInMillimetres / 25.4, 4).ToString();
            }
            else
            {
                mtsDistanceAsImperial = triggerSourceDistanceTextBox.Text;
            }

            triggerSourceDistanceTextBox.Text = mtsDistanceAsImperial;
            triggerSourceDistanceUnitLabel.Text = "in";
        }

        /// <summary>
        /// The reverse of SetImperial. It always treats the current text as imperial, so callers
        /// must invoke it only when imperial text is showing, or when the converted text will be
        /// overwritten.
        /// </summary>
        private void SetMetric()
        {
            measurementSystem = MeasurementSystem.Metric;

            // Max code length
            double length;
            string maxCodeLengthAsMM;
            if (double.TryParse(maxCodeLengthTextBox.Text, out length))
            {
                // For example, 5.5118 in * 25.4 = 140 mm after rounding.
                maxCodeLengthAsMM = System.Math.Round(length * 25.4, 2).ToString();
            }
            else
            {
                maxCodeLengthAsMM = maxCodeLengthTextBox.Text;
            }

            maxCodeLengthTextBox.Text = maxCodeLengthAsMM;
            maxCodeLengthUnitLabel.Text = "mm";

            // Belt speed
            double beltSpeed;
            string beltSpeedAsMetric;
            if (double.TryParse(beltSpeedTextBox.Text, out beltSpeed))
            {
                // For example, 590.55 ft/min * 0.00508 = 3 m/s after rounding.
                beltSpeedAsMetric = System.Math.Round( beltSpeed * 0.00508, 2).ToString();
            }
            else
            {
                beltSpeedAsMetric = beltSpeedTextBox.Text;
            }

            beltSpeedTextBox.Text = beltSpeedAsMetric;
            beltSpeedUnitLabel.Text = "m/s";

            // Target resolution
            double resolution;
            string resolutionAsMetric;
            if (double.TryParse(targetResolutionTextBox.Text, out resolution))
            {
                // Dividing by the same factor that SetImperial multiplied by restores the dpmm
                // value up to the two-place rounding.
                resolutionAsMetric = System.Math.Round(resolution / BSConstants.ResolutionConversionParam, 2).ToString();
            }
            else
            {
                resolutionAsMetric = targetResolutionTextBox.Text;
            }

            targetResolutionTextBox.Text = resolutionAsMetric;
            targetResolutionUnitLabel.Text = "dpmm";

            // Trigger source to camera 1 distance
            double mtsDistance;
            string mtsDistanceAsMetric;
            if (double.TryParse(triggerSourceDistanceTextBox.Text, out mtsDistance))
            {
                mtsDistanceAsMetric = System.Math.Round(mtsDistance * 25.4, 2).ToString();
            }
            else
            {
                mtsDistanceAsMetric = triggerSourceDistanceTextBox.Text;
            }

            triggerSourceDistanceTextBox.Text = mtsDistanceAsMetric;
            triggerSourceDistanceUnitLabel.Text = "mm";
        }

        /// <summary>
        /// Writes the control values back into InstallationParameters in metric units. Returns
        /// false if any control has an error or a conversion fails. The displayed unit system is
        /// restored before returning.
        /// </summary>
        private bool SaveChanges()
        {
            // Stays true unless the catch block below runs.
            bool success = true;

            var oldMeasurementSystem = measurementSystem;

            // The parsing below expects millimetres and m/s, so imperial text is converted back
            // first. The check matters because SetMetric converts without looking at the current
            // state.
            if (oldMeasurementSystem != MeasurementSystem.Metric)
            {
                SetMetric();
            }

            // Only the direct children of the error provider's container are checked here. If any
            // of them returns true from HasError, nothing is written and the imperial display is
            // restored before returning.
            if (errorProvider.ContainerControl.Controls.Cast<Control>().Any(HasError))
            {
                if (oldMeasurementSystem == MeasurementSystem.Imperial)
                {
                    SetImperial();
                }

                return false;
            }

            try
            {
                // When no encoder resolution is selected, SelectedIndex is -1. Indexing with it
                // throws, and the catch block reports the exception.
                InstallationParameters.EncoderResolution = encoderResolutions[encoderResolutionComboBox.SelectedIndex];

                int exposure = 0;
                // Unparseable custom exposure text throws; the catch below reports it.
                if (exposureComboBox.SelectedIndex != 0)
                {
                    exposure = int.Parse(customExposureTextBox.Text);
                }
                InstallationParameters.Exposure = exposure;
                InstallationParameters.Direction = downstreamRadioButton.Checked ? BSDirection.Downstream : BSDirection.Upstream;
                // inputTypeComboBox is bound to a list of BSInputType values, so the selected item
                // casts directly.
                InstallationParameters.InputType = (BSInputType) inputTypeComboBox.SelectedItem;

                // Convert text to calibration setup tool settings.
                InstallationParameters.MaxCodeLength_mm = Convert.ToDouble(maxCodeLengthTextBox.Text);
                InstallationParameters.BeltSpeed_mps = Convert.ToDouble(beltSpeedTextBox.Text);
                InstallationParameters.TargetResolution_dpmm = Convert.ToDouble(targetResolutionTextBox.Text);
                InstallationParameters.MRSGroupName = mrsGroupNameTextBox.Text;
                InstallationParameters.MeasuredTriggerSourceDistance_mm = Convert.ToDouble(triggerSourceDistanceTextBox.Text);
                // These two delays are saved as millimetres in either unit system, since they are
                // never converted.
                InstallationParameters.MasterTriggerOnDelay_mm = Convert.ToDouble(masterTriggerOnDelayTextBox.Text);
                InstallationParameters.MasterTriggerOffDelay_mm = Convert.ToDouble(masterTriggerOffDelayTextBox.Text);

                // Casting a decimal to int drops any fractional part, so a spinner set to 12.7
                // stores 12.
                InstallationParameters.CalibrationCheckerboard.Width = 
                    (int) boardWidthUpDown.Value;

                InstallationParameters.CalibrationCheckerboard.Height = 
                    (int) boardHeightUpDown.Value;

                InstallationParameters.CalibrationCheckerboard.GridPitch = 
                    (double) gridPitchUpDown.Value;

                InstallationParameters.CalibrationCheckerboard.CodeBlockSize = 
                    (int) codeBlockSizeUpDown.Value;

                InstallationParameters.CalibrationCheckerboard.CodePitch = 
                    (int) codePitchUpDown.Value;
            }
            catch (Exception ex)
            {
                // Reports any failure in the writes above, shown with critical severity and the
                // exception's stack trace, then the method returns false.
                using (var errorDialog = new ErrorDialog("Configuration Error", ex.StackTrace, BSConstants.ErrorSeverity.Critical))
                {
                    errorDialog.ShowDialog();
                }

                success = false;
            }

            // Runs on both success and failure, so the user is returned to the units they were
            // viewing.
            if (oldMeasurementSystem == MeasurementSystem.Imperial)
            {
                SetImperial();
            }

            return success;
        }
    }
}
