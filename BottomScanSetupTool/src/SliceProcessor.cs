/*
 * Replays a folder of bin files to a DataMan reader two at a time and saves what the reader
 * returns into a Good folder. For each pair, it saves the returned image once as is and once with
 * its graphics overlay polygons drawn on. The Start handler runs the loop on the UI thread: it
 * creates a save thread, sends the pair, starts and joins that thread, then clears the shared
 * results. The SDK callbacks fill receivedImage and goodMarkList, and SaveImage polls until both
 * are set. SendNextPair must run before the thread starts so that currentBinPath names the pair.
 */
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
        /// <summary>
        /// Collector on the caller's connection; OnImageResultCompleted receives each completed
        /// image result from it.
        /// </summary>
        private readonly ResultCollector imageCollector;
        /// <summary>
        /// Collector on the connection this form opens itself; its completed results carry the
        /// overlay strings.
        /// </summary>
        private readonly ResultCollector graphicsCollector;
        private readonly DataManSystem dataManSystem;
        private readonly DataManSystem graphicsDataManSystem;
        /// <summary>
        /// Path of the second file of the pair last sent; SaveImage derives both output names from
        /// it.
        /// </summary>
        private string currentBinPath;
        private readonly FolderBrowserDialog goodFolderBrowserDialog;
        /// <summary>
        /// Bin files still to send, in sorted order; SendNextPair removes two from the front on
        /// each pass.
        /// </summary>
        private List<string> pendingFiles;
        private readonly FolderBrowserDialog binFolderBrowserDialog;
        /// <summary>
        /// Set by OnImageResultCompleted, drawn on and saved by SaveImage, then disposed and set to
        /// null by the Start loop; null means the next image is still awaited.
        /// </summary>
        private Bitmap receivedImage;
        /// <summary>
        /// Follows the same null rule as receivedImage, for the overlay strings of one pair.
        /// </summary>
        private List<string> goodMarkList;
        private string goodFolderPath;
        /// <summary>
        /// An empty value makes SaveImage draw every polygon in its own colour.
        /// </summary>
        private string xmlFilter;

        public SliceProcessor(DataManSystem dataManSys, IPAddress ip)
        {
            goodFolderBrowserDialog = new FolderBrowserDialog();
            binFolderBrowserDialog = new FolderBrowserDialog();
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

        private void buttonBinFolder_Click(object sender, EventArgs e)
        {
            if (binFolderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // An empty or whitespace-only selection leaves the text box unchanged.
                if (!string.IsNullOrWhiteSpace(binFolderBrowserDialog.SelectedPath))
                    binFilePath.Text = binFolderBrowserDialog.SelectedPath;
            }
        }

        private void buttonGoodFolder_Click(object sender, EventArgs e)
        {
            if (goodFolderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // An empty or whitespace-only selection leaves the text box unchanged.
                if (!string.IsNullOrWhiteSpace(goodFolderBrowserDialog.SelectedPath))
                    goodFilePath.Text = goodFolderBrowserDialog.SelectedPath;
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
            // Sorting uses the default string comparison on full paths, so neighbours in name
            // order form each pair, e.g. a_01 with a_02, then a_03 with a_04.
            pendingFiles = Directory.GetFiles(binFilePath.Text).OrderBy(f => f).ToList();
            progressBar.Value = 0;
            // Maximum counts every file, including an unpaired last one, so with five files the
            // bar stops at 4/5 after two passes.
            progressBar.Maximum = pendingFiles.Count;
            rangeLabel.Text = "Range: " + progressBar.Value + "/" + progressBar.Maximum +
                              ResourceStrings.StringLookup.GetString(29124);

            // Each pass sends two files; with an odd count the last file has no pair and is not sent.
            while (pendingFiles.Count > 1)
            {
                // The saver starts once the pair is sent, so the name it saves under is set; it
                // waits for the results, and clearing both fields after Join lets the next pair be
                // awaited.
                Thread saveThread = new Thread(SaveImage);
                SendNextPair();
                saveThread.Start();
                // Join blocks the UI thread for the whole pair, so the progress is repainted here.
                saveThread.Join();
                rangeLabel.Refresh();
                // The bitmap is disposed only after Join, when the save thread no longer uses it.
                receivedImage?.Dispose();
                receivedImage = null;
                goodMarkList = null;
            }

            Console.WriteLine("Bin 파일이 존재하지 않습니다.");
            // The boxes are unlocked only once no pair remains, so the inputs stay fixed for the
            // whole run.
            xmlFilterResultTextBox.ReadOnly = false;
            binFilePath.ReadOnly = false;
            goodFilePath.ReadOnly = false;
        }

        private void SendNextPair()
        {
            // Needs at least two entries, which the Start loop's Count > 1 check ensures.
            string path = pendingFiles[0];
            byte[] data = File.ReadAllBytes(path);
            // The command text carries the byte count, and the file contents go as the payload.
            dataManSystem.SendCommand("SET " + data.Length, data);
            progressBar.PerformStep();
            // With six files, the label reads "Range: 1/6" followed by the looked-up text after
            // the first send.
            rangeLabel.Text = "Range: " + progressBar.Value + "/" + progressBar.Maximum +
                              ResourceStrings.StringLookup.GetString(29124);

            path = pendingFiles[1];
            data = File.ReadAllBytes(path);
            dataManSystem.SendCommand("SET " + data.Length, data);
            progressBar.PerformStep();
            // The label is cleared once the last file has been sent.
            if (progressBar.Value == progressBar.Maximum)
                rangeLabel.Text = "";
            else
                rangeLabel.Text = "Range: " + progressBar.Value + "/" + progressBar.Maximum +
                                  ResourceStrings.StringLookup.GetString(29124);

            // Only the second file's path is kept, and it names both saved images.
            currentBinPath = path;
            // Removing both entries lets the Start loop's count check end the loop.
            pendingFiles.RemoveRange(0, 2);
        }

        /// <summary>
        /// Sends one file and removes it from the queue before the send, so a failed send does not
        /// resend it.
        /// </summary>
        private void SendFile(string path)
        {
            var data = File.ReadAllBytes(path);
            currentBinPath = path;
            pendingFiles.RemoveAt(0);
            dataManSystem.SendCommand("SET " + data.Length, data);
            progressBar.PerformStep();
            rangeLabel.Text = "Range: " + progressBar.Value + "/" + progressBar.Maximum +
                              ResourceStrings.StringLookup.GetString(29124);
        }

        private void OnGraphicsResultCompleted(object sender, ComplexResult result)
        {
            Console.WriteLine("DataMan_ResultCompleted !!");
            // Each simple result's data becomes one string, and SaveImage parses each string as
            // one overlay.
            var markList =
                result.SimpleResults.Select(simpleResult =>
                    simpleResult.GetDataAsString()).ToList();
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
            if (receivedImage != null)
                return;
            Console.WriteLine(ResourceStrings.StringLookup.GetString(29286));
            // Only the first simple result's data is turned into the bitmap.
            receivedImage = Gui.BytesToBitmap(result.SimpleResults[0].Data);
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
            while (receivedImage == null || goodMarkList == null)
            {
                if (DateTime.Now > deadline)
                    return;
                System.Threading.Thread.Sleep(100);
            }

            Console.WriteLine("SetgoodMarkList");
            // A base name of fewer than two characters makes the Substring calls below throw
            // ArgumentOutOfRangeException.
            string path = currentBinPath;
            // The last two characters of the file name are dropped so both files in a pair save
            // under one base name, e.g. "scan_01.bin" is saved as "scan_.bin" in the Good folder.
            string rawImagePath = Path.Combine(
                goodFolderPath, Path.GetFileNameWithoutExtension(path).Substring(0,
                        Path.GetFileNameWithoutExtension(path).Length - 2) +
                    Path.GetExtension(path));
            // The raw copy is saved before any drawing, because the polygons are then drawn onto
            // this same bitmap.
            receivedImage.Save(rawImagePath, ImageFormat.Bmp);

            // The marked name puts the looked-up text between the shortened base name and the
            // original extension.
            string markedImagePath = Path.Combine(
                goodFolderPath, Path.GetFileNameWithoutExtension(path).Substring(0,
                        Path.GetFileNameWithoutExtension(path).Length - 2) +
                    ResourceStrings.StringLookup.GetString(29562) +
                    Path.GetExtension(path));

            // Drawing goes straight into receivedImage, so after this block the bitmap differs
            // from the raw copy already written.
            Graphics graph = Graphics.FromImage(receivedImage);
            try
            {
                foreach (var resultString in goodMarkList)
                {
                    // Each string is parsed against the bitmap's full size, and result is
                    // overwritten on every pass.
                    result = GraphicsResultParser.Parse(resultString, new Rectangle(0, 0,
                        receivedImage.Size.Width, receivedImage.Size.Height));
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(result.OriginalSvgData);
                    var namespaces = new XmlNamespaceManager(xml.NameTable);
                    // SVG elements sit in the document's default namespace, and XPath matches
                    // unprefixed names only in no namespace, so the root's namespace is bound to
                    // the svg prefix.
                    namespaces.AddNamespace("svg", xml.DocumentElement.NamespaceURI);
                    // Only direct g children of the root are selected, in document order.
                    var groups = xml.DocumentElement.SelectNodes("svg:g", namespaces);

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
                        var title =
                            groups[i + 2]["title"].InnerText;
                        // An empty filter highlights every polygon; otherwise only polygons whose
                        // title equals the filter keep their own colour, and the rest are drawn in
                        // OrangeRed.
                        if (title == xmlFilter || xmlFilter == "")
                        {
                            // Each pen is three pixels wide and is disposed right after its
                            // polygon is drawn.
                            using (Pen pen = new Pen(polygon.Color, 3))
                                graph.DrawPolygon(pen, polygon.Points);
                        }
                        else
                            using (Pen pen = new Pen(Color.OrangeRed, 3))
                                graph.DrawPolygon(pen, polygon.Points);
                    }
                }
            }
            finally
            {
                // The Graphics is released even if parsing or indexing into groups throws; the
                // exception still leaves SaveImage, and the marked image is not written.
                if (graph != null)
                    graph.Dispose();
            }

            // Written in BMP format under the bin file's extension, as the raw copy is.
            receivedImage.Save(markedImagePath, ImageFormat.Bmp);
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the base Form then disposes its child
            // controls.
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code.

        /// <summary>
        /// Creates and places the controls and wires the three button handlers; it runs at the end
        /// of the constructor, after both connections are set up.
        /// </summary>
        private void InitializeComponent()
        {
            binFilePath = new System.Windows.Forms.TextBox();
            buttonBinFolder = new System.Windows.Forms.Button();
            binFilePathLabel = new System.Windows.Forms.Label();
            goodFilePathLabel = new System.Windows.Forms.Label();
            buttonGoodFolder = new System.Windows.Forms.Button();
            goodFilePath = new System.Windows.Forms.TextBox();
            progressGroupBox = new System.Windows.Forms.GroupBox();
            rangeLabel = new System.Windows.Forms.Label();
            progressBar = new System.Windows.Forms.ProgressBar();
            buttonStart = new System.Windows.Forms.Button();
            xmlFilterResultTextBox = new System.Windows.Forms.TextBox();
            xmlFilterResultLabel = new System.Windows.Forms.Label();
            progressGroupBox.SuspendLayout();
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
            // buttonBinFolder
            //
            buttonBinFolder.Location = new System.Drawing.Point(904, 15);
            buttonBinFolder.Margin = new System.Windows.Forms.Padding(4);
            buttonBinFolder.Name = "buttonBinFolder";
            buttonBinFolder.Size = new System.Drawing.Size(147, 28);
            buttonBinFolder.TabIndex = 1;
            buttonBinFolder.Text = "Good 파일 열기";
            buttonBinFolder.UseVisualStyleBackColor = true;
            buttonBinFolder.Click += new System.EventHandler(buttonBinFolder_Click);
            //
            // binFilePathLabel
            //
            binFilePathLabel.AutoSize = true;
            binFilePathLabel.Location = new System.Drawing.Point(47, 21);
            binFilePathLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            binFilePathLabel.Name = "binFilePathLabel";
            binFilePathLabel.Size = new System.Drawing.Size(97, 17);
            binFilePathLabel.TabIndex = 2;
            binFilePathLabel.Text = "Bin File Path";
            //
            // goodFilePathLabel
            //
            goodFilePathLabel.AutoSize = true;
            goodFilePathLabel.Location = new System.Drawing.Point(47, 66);
            goodFilePathLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            goodFilePathLabel.Name = "goodFilePathLabel";
            goodFilePathLabel.Size = new System.Drawing.Size(85, 17);
            goodFilePathLabel.TabIndex = 5;
            goodFilePathLabel.Text = "Good-Array Folder Path";
            //
            // buttonGoodFolder
            //
            buttonGoodFolder.Location = new System.Drawing.Point(904, 60);
            buttonGoodFolder.Margin = new System.Windows.Forms.Padding(4);
            buttonGoodFolder.Name = "buttonGoodFolder";
            buttonGoodFolder.Size = new System.Drawing.Size(147, 28);
            buttonGoodFolder.TabIndex = 4;
            buttonGoodFolder.Text = "Good 파일 열기";
            buttonGoodFolder.UseVisualStyleBackColor = true;
            buttonGoodFolder.Click += new System.EventHandler(buttonGoodFolder_Click);
            //
            // goodFilePath
            //
            goodFilePath.Location = new System.Drawing.Point(157, 63);
            goodFilePath.Margin = new System.Windows.Forms.Padding(4);
            goodFilePath.Name = "goodFilePath";
            goodFilePath.Size = new System.Drawing.Size(737, 22);
            goodFilePath.TabIndex = 3;
            //
            // progressGroupBox
            //
            progressGroupBox.Controls.Add(rangeLabel);
            progressGroupBox.Controls.Add(progressBar);
            progressGroupBox.Location = new System.Drawing.Point(16, 137);
            progressGroupBox.Margin = new System.Windows.Forms.Padding(4);
            progressGroupBox.Name = "progressGroupBox";
            progressGroupBox.Padding = new System.Windows.Forms.Padding(4);
            progressGroupBox.Size = new System.Drawing.Size(1035, 89);
            progressGroupBox.TabIndex = 7;
            progressGroupBox.TabStop = false;
            progressGroupBox.Text = "Progress Bar";
            //
            // rangeLabel
            //
            rangeLabel.AutoSize = true;
            rangeLabel.Location = new System.Drawing.Point(9, 62);
            rangeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            rangeLabel.Name = "rangeLabel";
            rangeLabel.Size = new System.Drawing.Size(0, 17);
            rangeLabel.TabIndex = 1;
            //
            // progressBar
            //
            progressBar.Location = new System.Drawing.Point(9, 25);
            progressBar.Margin = new System.Windows.Forms.Padding(4);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(1017, 28);
            progressBar.Step = 1;
            progressBar.TabIndex = 0;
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
            // xmlFilterResultLabel
            //
            xmlFilterResultLabel.AutoSize = true;
            xmlFilterResultLabel.Location = new System.Drawing.Point(47, 108);
            xmlFilterResultLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            xmlFilterResultLabel.Name = "xmlFilterResultLabel";
            xmlFilterResultLabel.Size = new System.Drawing.Size(98, 17);
            xmlFilterResultLabel.TabIndex = 10;
            xmlFilterResultLabel.Text = "XML Filter Result";
            //
            // SliceProcessor
            //
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1056, 281);
            Controls.Add(xmlFilterResultLabel);
            Controls.Add(xmlFilterResultTextBox);
            Controls.Add(buttonStart);
            Controls.Add(progressGroupBox);
            Controls.Add(goodFilePathLabel);
            Controls.Add(buttonGoodFolder);
            Controls.Add(goodFilePath);
            Controls.Add(binFilePathLabel);
            Controls.Add(buttonBinFolder);
            Controls.Add(binFilePath);
            Icon = Resources.Icon;
            Margin = new System.Windows.Forms.Padding(4);
            Name = "SliceProcessor";
            Text = "Slice 파일 재구성";
            progressGroupBox.ResumeLayout(false);
            progressGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Step is set to 1 in InitializeComponent, so each PerformStep counts one sent file.
        /// </summary>
        private ProgressBar progressBar;
        private System.ComponentModel.IContainer components;
        private TextBox goodFilePath;
        private Button buttonStart;
        private Label binFilePathLabel;
        private Label goodFilePathLabel;
        private Button buttonGoodFolder;
        private TextBox binFilePath;
        private GroupBox progressGroupBox;
        private Label rangeLabel;
        private Label xmlFilterResultLabel;
        private Button buttonBinFolder;
        private TextBox xmlFilterResultTextBox;

        #endregion
    }
}
