using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BottomScanSetupTool;
using Cognex.DataMan.SDK;
using Xunit;

namespace BottomScan.Tests
{
    [Collection("Readers")]
    public class SliceProcessorTests
    {
        [Fact]
        public void SendsTheFolderInPairsAndSavesTheImageEachPairBringsBack()
        {
            // The second reader of two: its image connection must reach that reader, not the first.
            var info = ReaderList.Write(ReaderList.Grey(), ReaderList.Grey())[1].SystemInfo;
            string dir = Path.Combine(Path.GetTempPath(), "bs-slices-" + Guid.NewGuid().ToString("N"));
            string bins = Directory.CreateDirectory(Path.Combine(dir, "bin")).FullName, good = Directory.CreateDirectory(Path.Combine(dir, "good")).FullName;
            // Five files: the last one has no pair and is not sent.
            for (int i = 4; i >= 0; i--)
                ReaderList.Grey(level: 40 * i + 20).Save(Path.Combine(bins, $"part{i / 2}_0{i % 2 + 1}.bin"));
            // As the advanced device settings open it: a connection of its own to the reader.
            var system = new DataManSystem(new EthSystemConnector(info.IPAddress, info.Port));
            system.Connect();
            using (var form = new SliceProcessor(system, info.IPAddress))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                T Field<T>(string name) => (T)typeof(SliceProcessor).GetField(name, flags).GetValue(form);
                Field<TextBox>("binFilePath").Text = bins;
                Field<TextBox>("goodFilePath").Text = good;
                typeof(SliceProcessor).GetMethod("buttonStart_Click", flags).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal(4, Field<ProgressBar>("progressBar").Value);
            }
            // Each pair saves its first slice's image twice (raw and marked; the stand-in sends no graphics).
            Assert.Equal(4, Directory.GetFiles(good).Length);
            using (var first = new Bitmap(Path.Combine(good, "part0_.bin")))
            using (var second = new Bitmap(Path.Combine(good, "part1_.bin")))
                Assert.Equal(new[] { 20, 100 }, new[] { first.GetPixel(1, 1).R, second.GetPixel(1, 1).R }.Select(r => (int)r));
        }
    }
}
