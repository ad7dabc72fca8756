/*
 * Prepares readers for the tests: Write saves each bitmap and one line per reader to a new temp
 * folder, points STANDIN_READERS at the list, runs Ethernet discovery and returns the systems
 * found. Connect builds and connects a BSCamera for a found system, and Grey makes the plain
 * images the tests compare levels against. The list variable is process-wide, so every test that
 * uses it runs serially in the "Readers" collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BottomScanCalibrator;
using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Discovery;
using Xunit;

// The program's windows and the reader list are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BottomScan.Tests
{
    /// <summary>
    /// Test classes marked [Collection("Readers")] join this collection and never run at the same
    /// time.
    /// </summary>
    [CollectionDefinition("Readers", DisableParallelization = true)]
    public class ReaderCollection { }

    /// <summary>Writes a reader list and its images to a temp folder and points STANDIN_READERS at it.</summary>
    public static class ReaderList
    {
        /// <summary>
        /// The counter keeps growing across calls, so every reader written in the process gets a
        /// different serial number.
        /// </summary>
        static int count;

        public static List<BSSystemInfoWrapper> Write(params Bitmap[] images)
        {
            string dir = Path.Combine(Path.GetTempPath(), "bs-readers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var lines = images.Select((image, i) =>
            {
                image.Save(Path.Combine(dir, $"r{i}.png"));
                // Each line is name, device type, serial and image file; for the first reader ever
                // written, count 1 plus 0x10000000 formats as "000010000001", the 12 hex digits
                // that CameraTests expects.
                return $"Reader{i};{BSCommon.DM475_DEVICE_TYPE};{++count + 0x1000 * 0x10000:X12};r{i}.png";
            });
            File.WriteAllLines(Path.Combine(dir, "readers.txt"), lines);
            // The variable is set before discovery so that discovery reads the list just written.
            Environment.SetEnvironmentVariable("STANDIN_READERS", Path.Combine(dir, "readers.txt"));
            var found = new List<BSSystemInfoWrapper>();
            var discoverer = new EthSystemDiscoverer();
            discoverer.SystemDiscovered += info => found.Add(new BSSystemInfoWrapper { SystemInfo = info });
            discoverer.Discover();
            return found;
        }

        public static BSCamera Connect(BSSystemInfoWrapper info)
        {
            var camera = new BSCamera(new EthSystemConnector(info.SystemInfo.IPAddress, info.SystemInfo.Port), info);
            camera.Connect();
            return camera;
        }

        public static Bitmap Grey(int width = 64, int height = 48, int level = 128)
        {
            var bitmap = new Bitmap(width, height);
            // The graphics object is disposed once the bitmap is filled with one grey level.
            using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.FromArgb(level, level, level));
            return bitmap;
        }
    }
}
