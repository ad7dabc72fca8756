/*
 * A WinForms user control that offers one list of checkerboard feature finders, two lists of
 * roll-algorithm enum values and a checkbox. Changing any of these pushes all four current values
 * to every held DeviceDocument through SetAdvancedToolSettings. SetDeviceDocuments replaces the
 * held documents and pushes the current values at once, so the new documents match what the
 * control shows.
 */
using BottomScanCalibrator;
using Cognex.VisionPro.CalibFix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public class RollToolOptions : UserControl
    {
        /// <summary>
        /// Starts as an empty list, so change events raised while the control is being built loop
        /// over nothing and touch no document.
        /// </summary>
        private IEnumerable<DeviceDocument> documents;
        private IContainer components;
        private CheckBox checkBoxEnableSearchRegionFitting;
        private ComboBox comboBoxAlgorithm;
        private ComboBox comboBoxFeatureFinder;
        private ComboBox comboBoxAlgorithmSearchMode;
        private Label labelAlgorithm;
        private Label labelFeatureFinder;
        private Label labelAlgorithmSearchMode;
        public RollToolOptions()
        {
            InitializeComponent();
            documents = new List<DeviceDocument>();

            // Lists are filled only at run time, not in the designer, so the designer never needs
            // the vision library's values.
            if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
            {
                SetDataSources();
            }
        }

        /// <summary>
        /// Sets data sources for drop downs.
        /// </summary>
        private void SetDataSources()
        {
            // Only these five feature finders are offered, in this order, and binding selects the
            // first one at the start.
            comboBoxFeatureFinder.DataSource = new List<CogCalibCheckerboardFeatureFinderConstants>() {
                CogCalibCheckerboardFeatureFinderConstants.Fast,
                CogCalibCheckerboardFeatureFinderConstants.XldThreeLine,
                CogCalibCheckerboardFeatureFinderConstants.XldOneLine,
                CogCalibCheckerboardFeatureFinderConstants.LegacyHighAccuracy,
                CogCalibCheckerboardFeatureFinderConstants.LegacyFast
            };
            // Enum.GetValues lists every value of the enum, so each combo's SelectedItem holds a
            // boxed enum value that the casts in UpdateToolSettings can unbox.
            comboBoxAlgorithm.DataSource = Enum.GetValues(typeof(BSConveyorRollAlgorithmConstants));
            comboBoxAlgorithmSearchMode.DataSource = Enum.GetValues(typeof(BSConveyorRollAlgorithmSearchModeConstants));
        }

        private void comboBoxFeatureFinder_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateToolSettings();
        }

        private void comboBoxAlgorithm_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateToolSettings();
        }

        private void comboBoxAlgorithmSearchMode_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateToolSettings();
        }

        private void checkBoxEnableSearchRegionFitting_CheckedChanged(object sender, EventArgs e)
        {
            UpdateToolSettings();
        }

        /// <summary>
        /// Every control is read on each call, so one changed control resends all four settings to
        /// each document.
        /// </summary>
        private void UpdateToolSettings()
        {
            foreach (DeviceDocument deviceDocument in documents)
            {
                deviceDocument.SetAdvancedToolSettings(
                    (CogCalibCheckerboardFeatureFinderConstants)comboBoxFeatureFinder.SelectedItem,
                    (BSConveyorRollAlgorithmConstants)comboBoxAlgorithm.SelectedItem,
                    (BSConveyorRollAlgorithmSearchModeConstants)comboBoxAlgorithmSearchMode.SelectedItem,
                    checkBoxEnableSearchRegionFitting.Checked);
            }
        }

        public void SetDeviceDocuments(IEnumerable<DeviceDocument> documents)
        {
            // The sequence is kept as given and enumerated again on each change, so items added to
            // it later also receive later updates.
            this.documents = documents;
            UpdateToolSettings();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only when disposing explicitly, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            labelFeatureFinder = new Label();
            comboBoxFeatureFinder = new ComboBox();
            labelAlgorithm = new Label();
            labelAlgorithmSearchMode = new Label();
            comboBoxAlgorithm = new ComboBox();
            comboBoxAlgorithmSearchMode = new ComboBox();
            checkBoxEnableSearchRegionFitting = new CheckBox();
            SuspendLayout();
            // 
            // labelFeatureFinder
            // 
            labelFeatureFinder.AutoSize = true;
            labelFeatureFinder.Location = new System.Drawing.Point(17, 12);
            labelFeatureFinder.Name = "labelFeatureFinder";
            labelFeatureFinder.Size = new System.Drawing.Size(109, 13);
            labelFeatureFinder.TabIndex = 0;
            labelFeatureFinder.Text = "Feature";
            // 
            // comboBoxFeatureFinder
            // 
            comboBoxFeatureFinder.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFeatureFinder.FormattingEnabled = true;
            comboBoxFeatureFinder.Location = new System.Drawing.Point(168, 9);
            comboBoxFeatureFinder.Name = "comboBoxFeatureFinder";
            comboBoxFeatureFinder.Size = new System.Drawing.Size(197, 21);
            comboBoxFeatureFinder.TabIndex = 3;
            comboBoxFeatureFinder.SelectedValueChanged += new System.EventHandler(comboBoxFeatureFinder_SelectedValueChanged);
            // 
            // labelAlgorithm
            // 
            labelAlgorithm.AutoSize = true;
            labelAlgorithm.Location = new System.Drawing.Point(17, 39);
            labelAlgorithm.Name = "labelAlgorithm";
            labelAlgorithm.Size = new System.Drawing.Size(71, 13);
            labelAlgorithm.TabIndex = 1;
            labelAlgorithm.Text = "Algorithm";
            // 
            // labelAlgorithmSearchMode
            // 
            labelAlgorithmSearchMode.AutoSize = true;
            labelAlgorithmSearchMode.Location = new System.Drawing.Point(17, 68);
            labelAlgorithmSearchMode.Name = "labelAlgorithmSearchMode";
            labelAlgorithmSearchMode.Size = new System.Drawing.Size(92, 13);
            labelAlgorithmSearchMode.TabIndex = 2;
            labelAlgorithmSearchMode.Text = "Algorithm Search";
            // 
            // comboBoxAlgorithm
            // 
            comboBoxAlgorithm.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxAlgorithm.FormattingEnabled = true;
            comboBoxAlgorithm.Location = new System.Drawing.Point(168, 36);
            comboBoxAlgorithm.Name = "comboBoxAlgorithm";
            comboBoxAlgorithm.Size = new System.Drawing.Size(197, 21);
            comboBoxAlgorithm.TabIndex = 4;
            comboBoxAlgorithm.SelectedValueChanged += new System.EventHandler(comboBoxAlgorithm_SelectedValueChanged);
            // 
            // comboBoxAlgorithmSearchMode
            // 
            comboBoxAlgorithmSearchMode.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxAlgorithmSearchMode.FormattingEnabled = true;
            comboBoxAlgorithmSearchMode.Location = new System.Drawing.Point(168, 65);
            comboBoxAlgorithmSearchMode.Name = "comboBoxAlgorithmSearchMode";
            comboBoxAlgorithmSearchMode.Size = new System.Drawing.Size(197, 21);
            comboBoxAlgorithmSearchMode.TabIndex = 5;
            comboBoxAlgorithmSearchMode.SelectedValueChanged += new System.EventHandler(comboBoxAlgorithmSearchMode_SelectedValueChanged);
            // 
            // checkBoxEnableSearchRegionFitting
            // 
            checkBoxEnableSearchRegionFitting.AutoSize = true;
            checkBoxEnableSearchRegionFitting.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
            checkBoxEnableSearchRegionFitting.Location = new System.Drawing.Point(86, 98);
            checkBoxEnableSearchRegionFitting.Name = "checkBoxEnableSearchRegionFitting";
            checkBoxEnableSearchRegionFitting.Size = new System.Drawing.Size(155, 17);
            checkBoxEnableSearchRegionFitting.TabIndex = 6;
            checkBoxEnableSearchRegionFitting.Text = "Dynamically Refine Rolls";
            checkBoxEnableSearchRegionFitting.UseVisualStyleBackColor = true;
            checkBoxEnableSearchRegionFitting.CheckedChanged += new System.EventHandler(checkBoxEnableSearchRegionFitting_CheckedChanged);
            // 
            // GenericToolOptions
            // 
            Controls.Add(checkBoxEnableSearchRegionFitting);
            Controls.Add(comboBoxAlgorithmSearchMode);
            Controls.Add(comboBoxAlgorithm);
            Controls.Add(comboBoxFeatureFinder);
            Controls.Add(labelAlgorithmSearchMode);
            Controls.Add(labelAlgorithm);
            Controls.Add(labelFeatureFinder);
            Name = "GenericToolOptions";
            Size = new System.Drawing.Size(368, 115);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
