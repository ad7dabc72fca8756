using System;
using System.Drawing;
using System.Windows.Forms;
using Cognex.VisionPro.Display;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument
    {
        private Button cbCapture;
        private LinkLabel helpLink;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            display = new CogDisplay();
            topPanel = new Panel { Dock = DockStyle.Top, Height = 36 };
            middlePanel = new Panel { Dock = DockStyle.Fill };
            bottomPanel = new Panel { Dock = DockStyle.Bottom, Height = 130 };
            staticPanel = new Panel { Dock = DockStyle.Fill };
            dynamicPanel = new Panel { Dock = DockStyle.Fill, Visible = false };
            settingsGroup = new GroupBox { Dock = DockStyle.Fill, Text = "Results" };
            layoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill };
            virtualOptionsGroup = new GroupBox { Dock = DockStyle.Right, Width = 280, Text = "Virtual reader", Visible = DeviceDocumentType == DeviceDocumentType.Virtual };
            headerLabel = new Label { Text = "Device:", AutoSize = true, Location = new Point(6, 10) };
            deviceNameLabel = new Label { AutoSize = true, Location = new Point(60, 10) };
            GapSetButton = new Button { Text = "Perspective", Location = new Point(320, 5), Size = new Size(95, 26), Visible = false };
            GapClearButton = new Button { Text = "Roll", Location = new Point(420, 5), Size = new Size(95, 26), Visible = false };
            cbCapture = new Button { Text = "Capture", Location = new Point(520, 5), Size = new Size(95, 26) };
            firstButton = new Button { Text = "Reconnect", Dock = DockStyle.Left, Width = 100, Visible = false };
            helpLink = new LinkLabel { Text = "Help", Dock = DockStyle.Bottom };
            virtualLabel = new Label { Text = "SDS result", Dock = DockStyle.Top };
            SdsResultBox = new TextBox { Multiline = true, Dock = DockStyle.Fill };
            virtualButton = new Button { Text = "Open image...", Dock = DockStyle.Bottom };
            SuspendLayout();

            SetControlDock(display, DockStyle.Fill);
            SetDisplayMouseWheelMode(display, CogDisplayMouseWheelModeConstants.Zoom);

            // Captions and the value labels the tools write, two pairs a row.
            string[] captions = { "DPMM", "Pan", "TransY", "Tilt", "Slice", "Roll", "Trained TransY" };
            Label[] captionLabels = { detailLabel2 = new Label(), detailLabel8 = new Label(), detailLabel4 = new Label(), detailLabel12 = new Label(), detailLabel6 = new Label(), detailLabel10 = new Label(), detailLabel14 = new Label() };
            Label[] valueLabels = { detailLabel1 = new Label(), detailLabel7 = new Label(), detailLabel3 = new Label(), detailLabel11 = new Label(), detailLabel5 = new Label(), conveyorRollLabel = new Label(), detailLabel13 = new Label() };
            SetTableColumnCount(layoutPanel, 4);
            foreach (float percent in new[] { 0f, 50f, 0f, 50f })
                AddColumnStyle(GetTableColumnStyles(layoutPanel), percent == 0 ? new ColumnStyle(SizeType.AutoSize) : new ColumnStyle(SizeType.Percent, percent));
            for (int i = 0; i < captions.Length; i++)
            {
                captionLabels[i].Text = captions[i];
                valueLabels[i].Text = "-";
                captionLabels[i].AutoSize = valueLabels[i].AutoSize = true;
                AddTableControl(GetTableControls(layoutPanel), captionLabels[i], i % 2 * 2, i / 2);
                AddTableControl(GetTableControls(layoutPanel), valueLabels[i], i % 2 * 2 + 1, i / 2);
            }

            firstButton.Click += (s, e) => LoadDeviceSettings();
            GapSetButton.Click += (s, e) => StartPerspectiveTool();
            GapClearButton.Click += (s, e) => StartRollTool();
            AddControlClickHandler(cbCapture, new EventHandler(cbCapture_Click));
            AddControlClickHandler(virtualButton, new EventHandler(OpenImageFile));
            SdsResultBox.TextChanged += OnSdsResultTextChanged;
            helpLink.LinkClicked += OnHelpLinkClicked;

            settingsGroup.Controls.Add(layoutPanel);
            staticPanel.Controls.AddRange(new Control[] { settingsGroup, helpLink });
            virtualOptionsGroup.Controls.AddRange(new Control[] { SdsResultBox, virtualLabel, virtualButton });
            bottomPanel.Controls.AddRange(new Control[] { staticPanel, dynamicPanel, firstButton, virtualOptionsGroup });
            topPanel.Controls.AddRange(new Control[] { headerLabel, deviceNameLabel, GapSetButton, GapClearButton, cbCapture });
            middlePanel.Controls.Add(display);
            Controls.AddRange(new Control[] { middlePanel, topPanel, bottomPanel });

            SetAutoScaleDimensions(this, new SizeF(6F, 13F));
            AutoScaleMode = AutoScaleMode.Font;
            ResizeControl(this, new Size(800, 600));
            ResumeControlLayout(this, false);
            PerformControlLayout(this);
        }
    }
}
