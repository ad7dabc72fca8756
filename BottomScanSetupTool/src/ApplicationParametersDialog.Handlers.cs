/*
 * Event handlers for a dialog that edits a BSInstallationParameters object held in
 * InstallationParameters. OK and Save both run ValidateChildren and then SaveChanges before they
 * accept or write anything, and Save then writes that object to a JSON file. Load replaces the
 * object from a JSON file and passes it to UpdateParameters. The remaining handlers keep dependent
 * controls in step with the model, exposure mode, calibration board and unit-system selections.
 * measurementSystem is shared state: the radio handlers change it through SetImperial or
 * SetMetric, and OnModelChanged reads it to pick which resolution default to show.
 */
using System;
using System.Windows.Forms;
using BottomScanCalibrator;
namespace BottomScanSetupTool
{
    public partial class ApplicationParametersDialog : Form
    {
        /// <summary>
        /// Marks the box with an error unless its text parses as a double, and clears the error
        /// when it parses, so empty text is also flagged. e.Cancel is never set, so focus can still
        /// leave a bad box.
        /// </summary>
        private void ValidateNumericInput(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }

            errorProvider.SetError(textBox, double.TryParse(textBox.Text, out double _) ? "" : "Please enter a valid number.");
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Validate();
            // The && means SaveChanges runs only when every child passes validation. The dialog
            // closes only if both succeed.
            if (this.ValidateChildren() && SaveChanges())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                _ = MessageBox.Show("There was an error in one or more of your parameters, please make sure that" +
                    " your values are valid.");
            }
        }

        private void SaveParametersToFile(object sender, EventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "JSON files (*.json)|*.json*|All Files (*.*)|*.*";
            fileDialog.Title = "Save Parameters";

            // Cancelling the file picker returns before any validation or message.
            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Validation and SaveChanges come before the writer is opened, so a failure leaves the
            // chosen file untouched.
            if (!this.ValidateChildren() || !SaveChanges())
            {
                _ = MessageBox.Show("One or more of your parameters are invalid, so they were not saved.");
                return;
            }

            using System.IO.StreamWriter file = new System.IO.StreamWriter(fileDialog.FileName);
            // The using declaration keeps the writer open until the method returns, which is after
            // the success message is shown.
            file.Write(Newtonsoft.Json.JsonConvert.SerializeObject(InstallationParameters));
            _ = System.Windows.Forms.MessageBox.Show("Successfully saved parameters to file.");
        }

        private void LoadParametersFromFile(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "JSON files (*.json)|*.json*|All Files (*.*)|*.*";
            fileDialog.Title = "Load Parameters";

            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // A missing file is skipped silently, with no message and no change to the parameters.
            if (System.IO.File.Exists(fileDialog.FileName))
            {
                using System.IO.StreamReader file = new System.IO.StreamReader(fileDialog.FileName);
                try
                {
                    InstallationParameters = Newtonsoft.Json.JsonConvert.DeserializeObject<BSInstallationParameters>(file.ReadToEnd());
                }
                catch (Exception ex)
                {
                    using ErrorDialog ed = new ErrorDialog("An error occurred attempting to read your file.", ex.StackTrace, BSConstants.ErrorSeverity.Critical);
                    _ = ed.ShowDialog();
                }
                finally
                {
                    // Runs whether or not deserialization threw. After an exception
                    // InstallationParameters was never reassigned, so the controls are reloaded
                    // from the old parameters.
                    UpdateParameters(InstallationParameters);
                }
            }
        }

        private void OnExposureModeChanged(object sender, EventArgs e)
        {
            // Index 0 means no custom exposure, so the text is cleared along with disabling the box.
            if (exposureComboBox.SelectedIndex != 0)
            {
                customExposureTextBox.Enabled = true;
            }
            else
            {
                customExposureTextBox.Text = "";
                customExposureTextBox.Enabled = false;
            }
        }

        private void OnFlowPanelResize(object sender, EventArgs e)
        {
            FlowLayoutPanel panel = (FlowLayoutPanel)sender;
            if (panel.Controls.Count <= 0)
            {
                return;
            }
            Control container = panel.Controls[0];
            // Sizes only the first child to the panel's inner width less the panel's own margins,
            // e.g. a client width of 400 with margins 3 and 3 gives 394.
            container.Width = panel.ClientSize.Width - panel.Margin.Left - panel.Margin.Right;
        }

        private void OnCalibrationBoardChanged(object sender, EventArgs e)
        {
            CalibrationCheckerBoard newBoard;

            switch (calibrationBoardComboBox.SelectedIndex)
            {
                case 0:
                    newBoard = BSConstants.CalibrationBoard_4Camera;
                    break;
                case 1:
                    newBoard = BSConstants.CalibrationBoard_5Camera;
                    break;
                case 2:
                    newBoard = BSConstants.CalibrationBoard_6Camera;
                    break;
                default:
                    // Any other index, including -1 when nothing is selected, keeps the current
                    // board instead of loading a preset.
                    newBoard = InstallationParameters.CalibrationCheckerboard;
                    break;
            }
            InstallationParameters.CalibrationCheckerboard = newBoard;

            // The board is stored first so this refresh works from the newly chosen board.
            SetCheckerboardControlsFromConfig();

            // The last entry in the board list counts as the custom board, so a custom entry must
            // stay last. Only then can the board size controls be edited.
            bool customBoard = calibrationBoardComboBox.SelectedIndex == calibrationBoardComboBox.Items.Count - 1;
            boardWidthUpDown.Enabled = customBoard;
            boardHeightUpDown.Enabled = customBoard;
            gridPitchUpDown.Enabled = customBoard;
            codeBlockSizeUpDown.Enabled = customBoard;
            codePitchUpDown.Enabled = customBoard;
        }

        public MeasurementSystem GetUnitSystem()
        {
            return measurementSystem;
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            Close();
        }

        private void OnImperialRadioCheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both on the button being cleared and on the one being set. Only
            // the newly checked button acts, and the system check below stops SetImperial from
            // running again for the system already in use.
            if (sender is not RadioButton rb || !rb.Checked) return;
            if (measurementSystem != MeasurementSystem.Imperial)
            {
                SetImperial();
            }
        }

        private void OnMetricRadioCheckedChanged(object sender, EventArgs e)
        {
            // Same guard as the imperial handler. SetMetric runs only when the system actually
            // changes.
            if (sender is not RadioButton rb || !rb.Checked) return;
            if (measurementSystem != MeasurementSystem.Metric)
            {
                SetMetric();
            }
        }

        private void OnModelChanged(object sender, EventArgs e)
        {
            string model = (string)modelComboBox.SelectedItem;
            // Both named models fill in a fixed resolution and belt speed and lock the resolution
            // box. Any other model leaves the current text and unlocks the box for editing.
            if (model == "Custom")
            {
                targetResolutionTextBox.Enabled = false;
                // The two defaults differ by a factor of 25.4: 6.76 × 25.4 = 171.704. The Automatic
                // default below follows the same rule: 8.24 × 25.4 = 209.296.
                targetResolutionTextBox.Text = string.Format("{0}", measurementSystem == MeasurementSystem.Metric ? BSConstants.DM474TargetDpmm : 171.704);
                beltSpeedTextBox.Text = BSConstants.DM474DefaultBeltSpeed.ToString();
            }
            else
            if (model == "Automatic")
            {
                targetResolutionTextBox.Enabled = false;
                targetResolutionTextBox.Text = string.Format("{0}", measurementSystem == MeasurementSystem.Metric ? BSConstants.DM475TargetDpmm : 209.296);
                beltSpeedTextBox.Text = BSConstants.DM475DefaultBeltSpeed.ToString();
            }
            else
            {
                targetResolutionTextBox.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components can be null when the form has no designer components, so it is checked
            // before disposal.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
