using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using BottomScanSetupTool.Properties;
using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Utils;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    public class SliceProcessor : Form
    {
        private readonly ResultCollector imageCollector;
        private readonly ResultCollector graphicsCollector;
        private readonly DataManSystem dataManSystem;
        private readonly DataManSystem graphicsDataManSystem;
        private string currentBinAddress;
        private readonly FolderBrowserDialog folderBrowserDialog1;
        private List<string> FileCurrentList;
        private readonly FolderBrowserDialog folderBrowserDialog2;
        private Bitmap getImg;
        private List<string> goodMarkList;
        private string goodFolderPath;
        private string xmlFilter;

        public SliceProcessor(DataManSystem dataManSys, IPAddress ip)
        {
            folderBrowserDialog1 = new FolderBrowserDialog();
            folderBrowserDialog2 = new FolderBrowserDialog();
            dataManSystem = dataManSys;
            // The first connection delivers plain images, the second, opened here on the same
            // address, delivers image graphics.
            imageCollector = new ResultCollector(dataManSystem, ResultTypes.Image);
            dataManSystem.SetResultTypes(ResultTypes.Image);
            imageCollector.ComplexResultCompleted += OnImageResultCompleted;
            imageCollector.SimpleResultDropped += Collector_SimpleResultDropped;

            graphicsDataManSystem = new DataManSystem(new EthSystemConnector(ip));
            graphicsDataManSystem.SetResultTypes(ResultTypes.ImageGraphics);
            // Keep-alive holds the second connection open between pairs.
            graphicsDataManSystem.SetKeepAliveOptions(true, 5000, 1000);
            graphicsDataManSystem.Connect();
            graphicsCollector = new ResultCollector(graphicsDataManSystem, ResultTypes.ImageGraphics);
            graphicsCollector.ComplexResultCompleted += OnGraphicsResultCompleted;
            InitializeComponent();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog2.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrWhiteSpace(folderBrowserDialog2.SelectedPath))
                    binFilePath.Text = folderBrowserDialog2.SelectedPath;
            }
        }

        private void buttonOpenFile_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrWhiteSpace(folderBrowserDialog1.SelectedPath))
                    goodFilePath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            xmlFilterResultTextBox.ReadOnly = true;
            binFilePath.ReadOnly = true;
            goodFilePath.ReadOnly = true;
            // Read here on the UI thread; the save thread uses these copies, not the boxes.
            goodFolderPath = goodFilePath.Text;
            xmlFilter = xmlFilterResultTextBox.Text;
            FileCurrentList = Directory.GetFiles(binFilePath.Text).OrderBy(f => f).ToList();
            progressBar1.Value = 0;
            progressBar1.Maximum = FileCurrentList.Count;
            Range.Text = "Range: " + progressBar1.Value + "/" + progressBar1.Maximum +
                         ResourceStrings.StringLookup.GetString(29124);

            // Each pass sends two files; with an odd count the last file has no pair and is not sent.
            while (FileCurrentList.Count > 1)
            {
                // The saver starts once the pair is sent, so the name it saves under is set; it
                // waits for the results, and clearing both fields after Join lets the next pair be
                // awaited.
                Thread Save_Thread = new Thread(SaveImage);
                Strart();
                Save_Thread.Start();
                // Join blocks the UI thread for the whole pair, so the progress is repainted here.
                Save_Thread.Join();
                Range.Refresh();
                getImg?.Dispose();
                getImg = null;
                goodMarkList = null;
            }

            Console.WriteLine("Bin 파일이 존재하지 않습니다.");
            xmlFilterResultTextBox.ReadOnly = false;
            binFilePath.ReadOnly = false;
            goodFilePath.ReadOnly = false;
        }

        private void Strart()
        {
            string path = FileCurrentList[0];
            byte[] data = File.ReadAllBytes(path);
            dataManSystem.SendCommand("SET " + data.Length, data);
            progressBar1.PerformStep();
            Range.Text = "Range: " + progressBar1.Value + "/" + progressBar1.Maximum +
                         ResourceStrings.StringLookup.GetString(29124);

            path = FileCurrentList[1];
            data = File.ReadAllBytes(path);
            dataManSystem.SendCommand("SET " + data.Length, data);
            progressBar1.PerformStep();
            // The label is cleared once the last file has been sent.
            if (progressBar1.Value == progressBar1.Maximum)
                Range.Text = "";
            else
                Range.Text = "Range: " + progressBar1.Value + "/" + progressBar1.Maximum +
                             ResourceStrings.StringLookup.GetString(29124);

            // Only the second file's path is kept, and it names both saved images.
            currentBinAddress = path;
            FileCurrentList.RemoveRange(0, 2);
        }

        /// <summary>
        /// Sends one file and removes it from the queue before the send, so a failed send does not
        /// resend it.
        /// </summary>
        private void SendFile(string path)
        {
            var data = File.ReadAllBytes(path);
            currentBinAddress = path;
            FileCurrentList.RemoveAt(0);
            dataManSystem.SendCommand("SET " + data.Length, data);
            progressBar1.PerformStep();
            Range.Text = "Range: " + progressBar1.Value + "/" + progressBar1.Maximum +
                         ResourceStrings.StringLookup.GetString(29124);
        }

        private void OnGraphicsResultCompleted(object sender, ComplexResult result)
        {
            Console.WriteLine("DataMan_ResultCompleted !!");
            var markList =
                result.SimpleResults.Select(simpleResult =>
                    (string)simpleResult.GetDataAsString()).ToList();
            // Only the first overlay per pair is kept; later results are ignored until
            // buttonStart_Click clears goodMarkList.
            if (goodMarkList != null)
                return;
            Console.WriteLine(ResourceStrings.StringLookup.GetString(29368));
            goodMarkList = markList;
        }

        private void OnImageResultCompleted(object sender, ComplexResult result)
        {
            Console.WriteLine("DataManImg_ResultCompleted !!");
            // Only the first image per pair is kept; the field is cleared after the save thread
            // finishes.
            if (getImg != null)
                return;
            Console.WriteLine(ResourceStrings.StringLookup.GetString(29286));
            getImg = Gui.BytesToBitmap(result.SimpleResults[0].Data);
        }

        private static void Collector_SimpleResultDropped(object sender, SimpleResult result)
        {
            Console.WriteLine($"Dropped simple result. Type: {result.Id.Type}, Id: {result.Id.Id}");
        }

        private void SaveImage()
        {
            ResultGraphics result = default;
            Console.WriteLine("Save");
            // Both results arrive on the SDK's callback threads, so this thread polls every 100 ms
            // until the raw image and the overlay strings are both set; if either has not arrived
            // within the reader's command timeout, the pair is not saved.
            DateTime deadline = DateTime.Now.AddMilliseconds(dataManSystem.DefaultTimeout);
            while (getImg == null || goodMarkList == null)
            {
                if (DateTime.Now > deadline)
                    return;
                System.Threading.Thread.Sleep(100);
            }

            Console.WriteLine("SetgoodMarkList");
            string path = currentBinAddress;
            // The last two characters of the file name are dropped so both files in a pair save
            // under one base name, e.g. "scan_01.bin" is saved as "scan_.bin" in the Good folder.
            string binAddress = Path.Combine(
                goodFolderPath, Path.GetFileNameWithoutExtension(path).Substring(0,
                        Path.GetFileNameWithoutExtension(path).Length - 2) +
                    Path.GetExtension(path));
            // The raw copy is saved before any drawing, because the polygons are then drawn onto
            // this same bitmap.
            getImg.Save(binAddress, ImageFormat.Bmp);

            string markAddress = Path.Combine(
                goodFolderPath, Path.GetFileNameWithoutExtension(path).Substring(0,
                        Path.GetFileNameWithoutExtension(path).Length - 2) +
                    ResourceStrings.StringLookup.GetString(29562) +
                    Path.GetExtension(path));

            Graphics graph = Graphics.FromImage(getImg);
            try
            {
                foreach (var resultString in goodMarkList)
                {
                    result = GraphicsResultParser.Parse(resultString, new Rectangle(0, 0,
                        getImg.Size.Width, getImg.Size.Height));
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(result.OriginalSvgData);
                    var namespaces = new XmlNamespaceManager(xml.NameTable);
                    namespaces.AddNamespace("svg", xml.DocumentElement.NamespaceURI);
                    var streamList = xml.DocumentElement.SelectNodes("svg:g", namespaces);

                    for (int i = 0; i < result.Polygons.Count; i++)
                    {
                        var polygon = result.Polygons[i];
                        // Polygons already drawn in OrangeRed are skipped, so the filter colour is
                        // never redrawn in its own colour.
                        if (polygon.Color.Name == "OrangeRed")
                            continue;

                        // The SVG's first two "g" groups hold no polygon titles, so polygon i maps
                        // to group i + 2; changing the group order in the overlay breaks this
                        // pairing.
                        var data =
                            streamList[i + 2]["title"].InnerText;
                        // An empty filter highlights every polygon; otherwise only polygons whose
                        // title equals the filter keep their own colour, and the rest are drawn in
                        // OrangeRed.
                        if (data == xmlFilter || xmlFilter == "")
                        {
                            using (Pen tempPen = new Pen(polygon.Color, 3))
                                graph.DrawPolygon(tempPen, polygon.Points);
                        }
                        else
                            using (Pen tempPen = new Pen(Color.OrangeRed, 3))
                                graph.DrawPolygon(tempPen, polygon.Points);
                    }
                }
            }
            finally
            {
                if (graph != null)
                    graph.Dispose();
            }

            getImg.Save(markAddress, ImageFormat.Bmp);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code.

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SliceProcessor));
            binFilePath = new System.Windows.Forms.TextBox();
            buttonSavePath = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            buttonOpenFile = new System.Windows.Forms.Button();
            goodFilePath = new System.Windows.Forms.TextBox();
            groupBox1 = new System.Windows.Forms.GroupBox();
            Range = new System.Windows.Forms.Label();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            buttonStart = new System.Windows.Forms.Button();
            xmlFilterResultTextBox = new System.Windows.Forms.TextBox();
            xmlFilterResult = new System.Windows.Forms.Label();
            groupBox1.SuspendLayout();
            SuspendLayout();
            //
            // binFilePath
            //
            binFilePath.Location = new System.Drawing.Point(157, 17);
            binFilePath.Margin = new System.Windows.Forms.Padding(4);
            binFilePath.Name = "binFilePath";
            binFilePath.Size = new System.Drawing.Size(737, 22);
            binFilePath.TabIndex = 0;
            //
            // buttonSavePath
            //
            buttonSavePath.Location = new System.Drawing.Point(904, 15);
            buttonSavePath.Margin = new System.Windows.Forms.Padding(4);
            buttonSavePath.Name = "buttonSavePath";
            buttonSavePath.Size = new System.Drawing.Size(147, 28);
            buttonSavePath.TabIndex = 1;
            buttonSavePath.Text = "Good 파일 열기";
            buttonSavePath.UseVisualStyleBackColor = true;
            buttonSavePath.Click += new System.EventHandler(button3_Click);
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(47, 21);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(97, 17);
            label1.TabIndex = 2;
            label1.Text = "Bin File Path";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(47, 66);
            label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(85, 17);
            label2.TabIndex = 5;
            label2.Text = "Good-Array Folder Path";
            //
            // buttonOpenFile
            //
            buttonOpenFile.Location = new System.Drawing.Point(904, 60);
            buttonOpenFile.Margin = new System.Windows.Forms.Padding(4);
            buttonOpenFile.Name = "buttonOpenFile";
            buttonOpenFile.Size = new System.Drawing.Size(147, 28);
            buttonOpenFile.TabIndex = 4;
            buttonOpenFile.Text = "Good 파일 열기";
            buttonOpenFile.UseVisualStyleBackColor = true;
            buttonOpenFile.Click += new System.EventHandler(buttonOpenFile_Click);
            //
            // goodFilePath
            //
            goodFilePath.Location = new System.Drawing.Point(157, 63);
            goodFilePath.Margin = new System.Windows.Forms.Padding(4);
            goodFilePath.Name = "goodFilePath";
            goodFilePath.Size = new System.Drawing.Size(737, 22);
            goodFilePath.TabIndex = 3;
            //
            // groupBox1
            //
            groupBox1.Controls.Add(Range);
            groupBox1.Controls.Add(progressBar1);
            groupBox1.Location = new System.Drawing.Point(16, 137);
            groupBox1.Margin = new System.Windows.Forms.Padding(4);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new System.Windows.Forms.Padding(4);
            groupBox1.Size = new System.Drawing.Size(1035, 89);
            groupBox1.TabIndex = 7;
            groupBox1.TabStop = false;
            groupBox1.Text = "Progress Bar";
            //
            // Range
            //
            Range.AutoSize = true;
            Range.Location = new System.Drawing.Point(9, 62);
            Range.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            Range.Name = "Range";
            Range.Size = new System.Drawing.Size(0, 17);
            Range.TabIndex = 1;
            //
            // progressBar1
            //
            progressBar1.Location = new System.Drawing.Point(9, 25);
            progressBar1.Margin = new System.Windows.Forms.Padding(4);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(1017, 28);
            progressBar1.Step = 1;
            progressBar1.TabIndex = 0;
            //
            // buttonStart
            //
            buttonStart.Location = new System.Drawing.Point(25, 233);
            buttonStart.Margin = new System.Windows.Forms.Padding(4);
            buttonStart.Name = "buttonStart";
            buttonStart.Size = new System.Drawing.Size(100, 28);
            buttonStart.TabIndex = 8;
            buttonStart.Text = "Start";
            buttonStart.UseVisualStyleBackColor = true;
            buttonStart.Click += new System.EventHandler(buttonStart_Click);
            //
            // xmlFilterResultTextBox
            //
            xmlFilterResultTextBox.Location = new System.Drawing.Point(157, 105);
            xmlFilterResultTextBox.Margin = new System.Windows.Forms.Padding(4);
            xmlFilterResultTextBox.Name = "xmlFilterResultTextBox";
            xmlFilterResultTextBox.Size = new System.Drawing.Size(161, 22);
            xmlFilterResultTextBox.TabIndex = 9;
            xmlFilterResultTextBox.Text = ResourceStrings.StringLookup.GetString(29962);
            //
            // xmlFilterResult
            //
            xmlFilterResult.AutoSize = true;
            xmlFilterResult.Location = new System.Drawing.Point(47, 108);
            xmlFilterResult.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            xmlFilterResult.Name = "xmlFilterResult";
            xmlFilterResult.Size = new System.Drawing.Size(98, 17);
            xmlFilterResult.TabIndex = 10;
            xmlFilterResult.Text = "XML Filter Result";
            //
            // SliceProcessor
            //
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1056, 281);
            Controls.Add(xmlFilterResult);
            Controls.Add(xmlFilterResultTextBox);
            Controls.Add(buttonStart);
            Controls.Add(groupBox1);
            Controls.Add(label2);
            Controls.Add(buttonOpenFile);
            Controls.Add(goodFilePath);
            Controls.Add(label1);
            Controls.Add(buttonSavePath);
            Controls.Add(binFilePath);
            Icon = Resources.Icon;
            Margin = new System.Windows.Forms.Padding(4);
            Name = "SliceProcessor";
            Text = "Slice 파일 재구성";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private ProgressBar progressBar1;
        private System.ComponentModel.IContainer components;
        private TextBox goodFilePath;
        private Button buttonStart;
        private Label label1;
        private Label label2;
        private Button buttonOpenFile;
        private TextBox binFilePath;
        private GroupBox groupBox1;
        private Label Range;
        private Label xmlFilterResult;
        private Button buttonSavePath;
        private TextBox xmlFilterResultTextBox;

        #endregion
    }
}
