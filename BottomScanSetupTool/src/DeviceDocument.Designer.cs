using System;
using System.Drawing;
using System.Windows.Forms;
using Cognex.VisionPro.Display;

namespace BottomScanSetupTool
{
    public partial class DeviceDocument
    {
        private Button captureButton;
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
            resultsGroup = new GroupBox { Dock = DockStyle.Fill, Text = "Results" };
            layoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill };
            virtualOptionsGroup = new GroupBox { Dock = DockStyle.Right, Width = 280, Text = "Virtual reader", Visible = DeviceDocumentType == DeviceDocumentType.Virtual };
            headerLabel = new Label { Text = "Device:", AutoSize = true, Location = new Point(6, 10) };
            deviceNameLabel = new Label { AutoSize = true, Location = new Point(60, 10) };
            perspectiveButton = new Button { Text = "Perspective", Location = new Point(320, 5), Size = new Size(95, 26), Visible = false };
            rollButton = new Button { Text = "Roll", Location = new Point(420, 5), Size = new Size(95, 26), Visible = false };
            captureButton = new Button { Text = "Capture", Location = new Point(520, 5), Size = new Size(95, 26) };
            reconnectButton = new Button { Text = "Reconnect", Dock = DockStyle.Left, Width = 100, Visible = false };
            helpLink = new LinkLabel { Text = "Help", Dock = DockStyle.Bottom };
            virtualLabel = new Label { Text = "SDS result", Dock = DockStyle.Top };
            SdsResultBox = new TextBox { Multiline = true, Dock = DockStyle.Fill };
            openImageButton = new Button { Text = "Open image...", Dock = DockStyle.Bottom };
            SuspendLayout();

            SetControlDock(display, DockStyle.Fill);
            SetDisplayMouseWheelMode(display, CogDisplayMouseWheelModeConstants.Zoom);

            // Captions and the value labels the tools write, two pairs a row.
            string[] captions = { "DPMM", "Pan", "TransY", "Tilt", "Slice", "Roll", "Trained TransY" };
            Label[] captionLabels = { dpmmCaptionLabel = new Label(), panCaptionLabel = new Label(), transYCaptionLabel = new Label(), tiltCaptionLabel = new Label(), sliceCaptionLabel = new Label(), rollCaptionLabel = new Label(), trainedTransYCaptionLabel = new Label() };
            Label[] valueLabels = { dpmmLabel = new Label(), panLabel = new Label(), transYLabel = new Label(), tiltLabel = new Label(), sliceLabel = new Label(), conveyorRollLabel = new Label(), trainedTransYLabel = new Label() };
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

            reconnectButton.Click += (s, e) => LoadDeviceSettings();
            perspectiveButton.Click += (s, e) => StartPerspectiveTool();
            rollButton.Click += (s, e) => StartRollTool();
            AddControlClickHandler(captureButton, new EventHandler(OnCaptureClicked));
            AddControlClickHandler(openImageButton, new EventHandler(OpenImageFile));
            SdsResultBox.TextChanged += OnSdsResultTextChanged;
            helpLink.LinkClicked += OnHelpLinkClicked;

            resultsGroup.Controls.Add(layoutPanel);
            staticPanel.Controls.AddRange(new Control[] { resultsGroup, helpLink });
            virtualOptionsGroup.Controls.AddRange(new Control[] { SdsResultBox, virtualLabel, openImageButton });
            bottomPanel.Controls.AddRange(new Control[] { staticPanel, dynamicPanel, reconnectButton, virtualOptionsGroup });
            topPanel.Controls.AddRange(new Control[] { headerLabel, deviceNameLabel, perspectiveButton, rollButton, captureButton });
            middlePanel.Controls.Add(display);
            Controls.AddRange(new Control[] { middlePanel, topPanel, bottomPanel });

            SetAutoScaleDimensions(this, new SizeF(6F, 13F));
            AutoScaleMode = AutoScaleMode.Font;
            SetControlSize(this, new Size(800, 600));
            ResumeControlLayout(this, false);
            PerformControlLayout(this);
        }
    }
}
