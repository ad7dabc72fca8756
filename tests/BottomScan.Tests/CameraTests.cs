/*
 * Tests BSCamera against readers written by ReaderList: connecting and rebooting, reading settings
 * back, culture-independent number formatting, stitching parameters and decoder script, image
 * triggering, backup archives, feature keys, PTP status and the command manager's error limit.
 * xUnit builds a new instance of the class for every test, so the field initializer writes a fresh
 * reader list and connects a fresh camera each time, and no test inherits another's settings.
 * Queued commands are checked through camera.Manager's Commands, OKCommands, ErrorCommands and
 * UnsentCommands lists after they are sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BottomScanCalibrator;
using Cognex.DataMan.SDK;
using Xunit;

namespace BottomScan.Tests
{
    [Collection("Readers")]
    public class CameraTests
    {
        /// <summary>
        /// Two grey readers are written, the second at level 30, and the last one is connected, so
        /// DeviceName is "Reader1" and a triggered image has a red value of 30.
        /// </summary>
        readonly BSCamera camera = ReaderList.Connect(ReaderList.Write(ReaderList.Grey(), ReaderList.Grey(level: 30)).Last());

        [Fact]
        public void ConnectsToTheListedReaderAndDisconnectsOnReboot()
        {
            Assert.True(camera.IsConnected);
            Assert.Equal("Reader1", camera.DeviceName);
            Assert.Equal(2448, camera.SensorWidth);
            Assert.Matches("^[0-9A-F]{12}$", camera.GetSerialNumber());
            bool dropped = false;
            // The handler is attached before Reboot so that the Disconnected event raised during
            // the reboot is counted.
            camera.Disconnected += (s, e) => dropped = true;
            Assert.True(camera.Reboot());
            Assert.True(dropped);
            Assert.False(camera.IsConnected);
            // The same camera object reconnects after the reboot, without a new connector.
            camera.Connect();
            Assert.True(camera.IsConnected);
        }

        [Fact]
        public void ExposureGainEncoderAndIntervalAreReadBack()
        {
            // All four values are set before any is read, so a setter that overwrote another
            // setting would fail one of the reads below.
            camera.SetExposure(42);
            camera.SetGain(1.5);
            camera.SetEncoderResolution(250);
            camera.SetCameraInterval(1200);
            Assert.Equal(42, camera.GetExposure());
            Assert.Equal(1.5, camera.GetGain());
            Assert.Equal(250, camera.GetEncoderResolution());
            Assert.Equal(1200, camera.GetCameraInterval());
        }

        [Fact]
        public void GainIsSentWithADecimalPointInEveryCulture()
        {
            // The culture is saved so the finally block restores it even if an assertion fails.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes 1.5 as "1,5", so this checks that the gain is formatted and parsed
                // independently of the culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                camera.SetGain(1.5);
                Assert.Equal(1.5, camera.GetGain());
                // This only queues commands; the gain of 2 must be queued with a decimal point, as
                // "2.0".
                camera.AddBSCalibAcquisitionSettings(80, 2);
                Assert.Contains(camera.Manager.Commands, c => c.ToString() == "SET>CAMERA.GAIN 2.0");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // With the culture restored the gain still reads 1.5, so the value set under de-DE was
            // not misread.
            Assert.Equal(1.5, camera.GetGain());
        }

        [Fact]
        public void StitchingParametersAndDecoderScriptRoundTrip()
        {
            camera.Parameters.TransY = 321;
            camera.Parameters.DecoderImageOverlap = 64;
            camera.SetStitchingParams();
            Assert.All(camera.Manager.Commands, c => Assert.Equal(DmccStatus.OK, c.Status));
            // Clearing Parameters before the refresh makes the next assertion show that TransY
            // came back from the reader, not from the object in memory.
            camera.Parameters = null;
            camera.RefreshCameraParams();
            Assert.Equal(321, camera.Parameters.TransY);
            Assert.Contains("\"transY\": 321", camera.StitchingParams);

            // The script holds a non-ASCII character, to check that the text comes back unchanged.
            camera.SetDecoderScript("function decode() { return \"é\"; }");
            Assert.Equal("function decode() { return \"é\"; }", camera.DecoderScript);
        }

        [Fact]
        public void TriggerOnDeliversTheReaderImage()
        {
            int updates = 0;
            camera.ImageUpdated += (s, e) => updates++;
            camera.TriggerOn();
            camera.TriggerOff();
            // One TriggerOn and TriggerOff cycle delivers exactly one image, the 64 px wide grey
            // image of the connected reader.
            Assert.Equal(1, updates);
            Assert.Equal(64, camera.Image.Width);
            Assert.Equal(30, camera.Image.ToBitmap().GetPixel(10, 10).R);
        }

        [Fact]
        public void AConnectAfterAFailedOneDeliversEachImageOnce()
        {
            var info = ReaderList.Write(ReaderList.Grey()).Single();
            var reader = new BSCamera(new EthSystemConnector(info.SystemInfo.IPAddress, info.SystemInfo.Port), info);
            string list = Environment.GetEnvironmentVariable("STANDIN_READERS");
            try
            {
                // With the list variable cleared the connect must fail; finally restores it so the
                // second Connect and later tests find the readers again.
                Environment.SetEnvironmentVariable("STANDIN_READERS", null);
                Assert.ThrowsAny<Exception>(() => reader.Connect());
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_READERS", list);
            }
            // After the failed attempt a successful Connect must deliver each triggered image
            // once, not once per connect attempt.
            reader.Connect();
            int updates = 0;
            reader.ImageUpdated += (s, e) => updates++;
            reader.TriggerOn();
            Assert.Equal(1, updates);
        }

        [Fact]
        public void AcquisitionTrainingAndRuntimeSettingsReachTheReader()
        {
            camera.AddBSCalibAcquisitionSettings(80, 2);
            camera.Manager.SendAll();
            Assert.Empty(camera.Manager.ErrorCommands);
            // The field of view sent covers the full 2448 by 2048 sensor.
            Assert.Contains(camera.Manager.OKCommands, c => c.ToString() == "SET>IMAGE.FOV 0 2448 0 2048");

            // The queue is emptied so the error check below sees only the training commands.
            camera.Manager.ClearAll();
            camera.AddTrainingSettings();
            camera.Manager.SendAll();
            Assert.Empty(camera.Manager.ErrorCommands);
            Assert.Contains("\"doTraining\": true", camera.StitchingParams);

            // Settings are stored before the runtime settings are applied, then the Upstream
            // direction is expected to send MULTISCAN.MODE 1 and turn training off;
            // ApplyRuntimeSettings returns a task that is waited on.
            camera.StoreSettings();
            camera.Direction = BSDirection.Upstream;
            camera.ApplyRuntimeSettings().Wait();
            Assert.Empty(camera.Manager.ErrorCommands);
            Assert.Contains(camera.Manager.OKCommands, c => c.ToString() == "SET>MULTISCAN.MODE 1");
            Assert.Contains("\"doTraining\": false", camera.StitchingParams);
            var result = camera.Manager.GetResultSet();
            Assert.Equal("Reader1", result.DeviceName);
            Assert.Equal(ConnectionState.Connected, result.ConnectionStateAtConstruction);
        }

        [Fact]
        public void PtpStatusFollowsThePtpSetting()
        {
            // Only the second setting is changed, to Off; NoChange leaves the other two as they
            // are.
            camera.Manager.AddPTPSettings(Status.NoChange, Status.Off, Status.NoChange);
            camera.Manager.SendAll();
            Assert.Equal(PTPStatus.Disabled, camera.RefreshPtpStatus());
        }

        [Fact]
        public void BackupZipsTheReaderSettings()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bs-backup-" + Guid.NewGuid().ToString("N"));
            camera.SetExposure(77);
            // The configuration is saved before the backup so that the exposure of 77 is in the
            // archived settings.
            camera.SaveConfig();
            camera.Backup(folder, "site");
            using (var zip = ZipFile.OpenRead(Path.Combine(folder, "site", "Reader1_BACKUP.zip")))
            {
                // Ordinal sorting keeps the expected entry order independent of the culture.
                Assert.Equal(new[] { "CameraConfig.dcfg", "backup_image_files.dmsave" }, zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
                // The value 77 set above must appear in the dmsave entry.
                using (var reader = new StreamReader(zip.GetEntry("backup_image_files.dmsave").Open()))
                    Assert.Contains("2100=77", reader.ReadToEnd());
            }
        }

        [Fact]
        public void FeatureKeysAreAbsentOnRealReadersButAMockHasThem()
        {
            Assert.False(camera.HasBottomScanFeatureKey());
            // A BSCamera built with no connector and no system info connects without a reader and
            // reports its own name, sensor height, PTP status and feature key.
            var mock = new BSCamera(null, null);
            mock.Connect();
            Assert.True(mock.IsConnected);
            Assert.True(mock.HasBottomScanFeatureKey());
            Assert.StartsWith("MockCamera-", mock.DeviceName);
            Assert.Equal(2048, mock.SensorHeight);
            Assert.Equal(PTPStatus.Slave, mock.RefreshPtpStatus());
            mock.TriggerOn();
            mock.TriggerOff();
        }

        [Fact]
        public void ManagerStopsAfterFiveErrors()
        {
            camera.Manager.ClearAll();
            // Seven failing commands are followed by one good one, so the good command sits behind
            // the error limit.
            for (int i = 0; i < 7; i++)
                camera.Manager.Commands.Add(new BSDmccCommand(DmccType.Set, "BAD.SETTING"));
            camera.Manager.Commands.Add(new BSDmccCommand(DmccType.Set, "GOOD.SETTING", 1));
            int sent = 0;
            camera.Manager.CommandSent += (s, e) => sent++;
            camera.Manager.SendAll();
            // Sending stops at the fifth error: five sent, five errors, and the remaining two bad
            // commands plus the good one left unsent.
            Assert.Equal(5, sent);
            Assert.Equal(5, camera.Manager.ErrorCommands.Count);
            Assert.Equal(3, camera.Manager.UnsentCommands.Count);
            // Removing the five errors and resending the three unsent ones gives two new errors
            // and one OK command.
            camera.Manager.ClearByStatus(DmccStatus.Error);
            camera.Manager.SendByStatus(DmccStatus.Unsent);
            Assert.Equal(2, camera.Manager.ErrorCommands.Count);
            Assert.Single(camera.Manager.OKCommands);
        }
    }
}
