// Stand-in for the reader SDK (Cognex.DataMan*): in-process readers listed in the file named by STANDIN_READERS.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Cognex.DataMan.SDK.Discovery;
using Cognex.DataMan.SDK.Utils;

namespace Cognex.DataMan.SDK
{
    public enum ConnectionState { Disconnected, Connecting, Connected }

    [Flags]
    public enum ResultTypes { ReadXml = 1, Image = 2, ImageGraphics = 4 }

    public class DataManException : Exception { public DataManException(string message) : base(message) { } }
    public class InvalidCommandException : DataManException { public InvalidCommandException(string m) : base(m) { } }
    public class InvalidResponseException : DataManException { public InvalidResponseException(string m) : base(m) { } }
    public class IncorrectChecksumException : DataManException { public IncorrectChecksumException(string m) : base(m) { } }
    public class InvalidParameterException : DataManException { public InvalidParameterException(string m) : base(m) { } }
    public class ParameterRejectedException : DataManException { public ParameterRejectedException(string m) : base(m) { } }
    public class UnknownErrorException : DataManException { public UnknownErrorException(string m) : base(m) { } }
    public class OperationCanceledException : DataManException { public OperationCanceledException(string m) : base(m) { } }

    public class DmccResponse
    {
        public DmccResponse(string payLoad, byte[] binary) { PayLoad = payLoad; BinaryData = new MemoryStream(binary); }
        public string PayLoad { get; }
        public MemoryStream BinaryData { get; }
    }

    public class ImageArrivedEventArgs : EventArgs
    {
        public ImageArrivedEventArgs(int resultId, Image image) { ResultId = resultId; Image = image; }
        public int ResultId { get; }
        public Image Image { get; }
    }

    public class XmlResultArrivedEventArgs : EventArgs
    {
        public XmlResultArrivedEventArgs(int resultId, string xmlResult) { ResultId = resultId; XmlResult = xmlResult; }
        public int ResultId { get; }
        public string XmlResult { get; }
    }

    public delegate void ImageArrivedHandler(object sender, ImageArrivedEventArgs args);
    public delegate void XmlResultArrivedHandler(object sender, XmlResultArrivedEventArgs args);

    public class EthSystemConnector
    {
        public EthSystemConnector(IPAddress address, int port = Reader.DmccPort) { Address = address; Port = port; }
        public IPAddress Address { get; }
        public int Port { get; }
        public ConnectionState State { get; internal set; }
    }

    public class DataManSystem
    {
        private Reader reader;
        private ResultTypes resultTypes;

        public DataManSystem(EthSystemConnector connector) { Connector = connector; }
        public EthSystemConnector Connector { get; }
        public ConnectionState State => Connector.State;
        /// <summary>
        /// Nothing in this stub reads DefaultTimeout, so commands never time out, unlike the SDK,
        /// which applies it to commands sent without an explicit timeout.
        /// </summary>
        public int DefaultTimeout { get; set; } = 5000;

        public event ImageArrivedHandler ImageArrived;
        /// <summary>Not raised: the stand-in decodes no codes, so it has no read result to send.</summary>
        public event XmlResultArrivedHandler XmlResultArrived;
        /// <summary>Not raised: an in-process link misses no keep-alive.</summary>
        public event EventHandler KeepAliveResponseMissed;
        public event EventHandler SystemDisconnected;
        internal event Action<int, SimpleResult[]> ResultArrived;

        public void Connect(int timeout = 0)
        {
            reader = Reader.At(Connector.Address, Connector.Port) ?? throw new System.Net.Sockets.SocketException(10061);
            // A rebooting reader answers once it is up, if that is within the timeout.
            TimeSpan boot = reader.Up - DateTime.Now;
            if (boot.TotalMilliseconds > timeout) throw new System.Net.Sockets.SocketException(10060);
            if (boot > TimeSpan.Zero) System.Threading.Thread.Sleep(boot);
            lock (reader) reader.Systems.Add(this);
            Connector.State = ConnectionState.Connected;
        }

        public void SetResultTypes(ResultTypes types) { resultTypes = types; }

        /// <summary>Keep-alive needs no traffic in process; the options change nothing.</summary>
        public void SetKeepAliveOptions(bool enable, int interval, int timeout) { }

        public DmccResponse SendCommand(string command) => Send(command, null, false);
        /// <summary>
        /// The timeout argument is ignored in this stub; in the SDK it bounds the wait for the
        /// reply.
        /// </summary>
        public DmccResponse SendCommand(string command, int timeout) => Send(command, null, false);
        public DmccResponse SendCommand(string command, byte[] data) => Send(command, data, false);
        public DmccResponse SendCommandWithExpectedBinaryResult(string command) => Send(command, null, true);

        /// <summary>Writes the reader's saved configuration (what survives a reboot).</summary>
        public void Backup(string path) { lock (Linked) Reader.Write(path, Linked.Saved); }

        /// <summary>Writes the reader's current settings.</summary>
        public void GetConfig(string path) { lock (Linked) Reader.Write(path, Linked.Settings); }

        private Reader Linked => State == ConnectionState.Connected ? reader : throw new DataManException("Not connected");

        private DmccResponse Send(string command, byte[] data, bool binary)
        {
            Reader r = Linked;
            Action after = null;
            DmccResponse response;
            lock (r) response = r.Execute(command, data, binary, ref after);
            after?.Invoke();
            return response;
        }

        internal void Drop()
        {
            Connector.State = ConnectionState.Disconnected;
            SystemDisconnected?.Invoke(this, EventArgs.Empty);
        }

        internal void Deliver(int id, Image image, byte[] encoded)
        {
            if (resultTypes.HasFlag(ResultTypes.Image))
                ImageArrived?.Invoke(this, new ImageArrivedEventArgs(id, image));
            ResultArrived?.Invoke(id, resultTypes.HasFlag(ResultTypes.Image) ? new[] { new SimpleResult(new ResultId(ResultTypes.Image, id), encoded) } : new SimpleResult[0]);
        }
    }

    /// <summary>One reader of the list: its settings (live and saved) and the systems connected to it.</summary>
    internal class Reader
    {
        internal const int DmccPort = 23;
        private static readonly Dictionary<long, Reader> ByMac = new Dictionary<long, Reader>();
        private static readonly Regex Brace = new Regex(@"\{(GET|SET)\((\d+)(?:,([^)]*))?\)\}\s*(.*)"), Plain = new Regex(@"^(GET|SET)[> ]\s*(\S*)\s*(.*)$");
        internal string Name, Type, ImageFile;
        internal long Mac;
        internal int resultId;
        internal IPAddress Address;
        internal DateTime Up;
        internal Dictionary<string, object> Settings, Saved;
        internal readonly List<DataManSystem> Systems = new List<DataManSystem>();

        /// <summary>Reads the list (name;type;mac;image file a line, the file relative to the list); reader i answers at 127.0.0.(i+1) on port 23.</summary>
        internal static List<Reader> All()
        {
            string file = Environment.GetEnvironmentVariable("STANDIN_READERS");
            var list = new List<Reader>();
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return list;
            lock (ByMac)
                foreach (string[] f in File.ReadAllLines(file).Select(l => l.Split(';')).Where(f => f.Length >= 4))
                {
                    long mac = Convert.ToInt64(Regex.Replace(f[2], "[^0-9A-Fa-f]", ""), 16);
                    if (!ByMac.TryGetValue(mac, out Reader r))
                    {
                        ByMac[mac] = r = new Reader { Mac = mac, Saved = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["600"] = mac.ToString("X12") } };
                        r.Settings = new Dictionary<string, object>(r.Saved, StringComparer.OrdinalIgnoreCase);
                    }
                    r.Name = f[0].Trim(); r.Type = f[1].Trim(); r.ImageFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), f[3].Trim()); r.Address = new IPAddress(new byte[] { 127, 0, 0, (byte)(list.Count + 1) });
                    list.Add(r);
                }
            return list;
        }

        internal static Reader At(IPAddress address, int port) => port == DmccPort ? All().FirstOrDefault(r => r.Address.Equals(address)) : null;

        internal static void Write(string path, Dictionary<string, object> settings) =>
            File.WriteAllLines(path, settings.Select(s => s.Key + "=" + (s.Value is byte[] b ? Convert.ToBase64String(b) : s.Value)));

        /// <summary>Runs one command under the reader's lock; events to raise afterwards go to <paramref name="after"/>.</summary>
        internal DmccResponse Execute(string command, byte[] data, bool binary, ref Action after)
        {
            string text = Regex.Replace(command.Trim(), @"^\|\|[^>]*>", "");
            if (text.StartsWith("{\"")) return Json(text, data);
            Match m = Brace.Match(text), p = Plain.Match(text);
            string op, name, value;
            if (m.Success) { op = m.Groups[1].Value; name = m.Groups[2].Value; value = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value; }
            else if (p.Success) { op = p.Groups[1].Value; name = p.Groups[2].Value; value = p.Groups[3].Value; }
            else throw new InvalidCommandException(command);
            if (data != null)
            {
                // The text ends with the length of the binary data that follows it.
                if (!m.Success) name = Regex.Replace((name + " " + value).Trim(), @"\s*\d+$", "").Split(' ')[0];
                if (name == "" && op == "SET") { Image fed = Load(data); after = () => Acquire(fed); return Ok(""); }
            }
            if (name == "") throw new InvalidCommandException(command);
            if (op == "GET")
            {
                Settings.TryGetValue(name, out object v);
                // An unset setting reads as 0, or as no data when binary data is expected.
                return v is byte[] b ? new DmccResponse(Encoding.UTF8.GetString(b), b) : Ok(v as string ?? (binary ? "" : "0"));
            }
            if (data == null && value.Trim() == "") throw new InvalidParameterException(command);
            Settings[name] = (object)data ?? value.Trim();
            if (name == "9999") after = Reboot;
            if (name == "2011" && value.Trim() == "6") after = () => Group().ForEach(r => r.Acquire(null));
            return Ok("");
        }

        private DmccResponse Json(string text, byte[] data)
        {
            string Field(string key) => Regex.Match(text, "\"" + key + "\"\\s*:\\s*\"?([^\",}]*)").Groups[1].Value;
            switch (Field("CMD"))
            {
                case "SAVE_CONFIG": Save(); return Ok("");
                case "PTP_ENABLE": Settings["PTP.ENABLE"] = Field("VALUE") == "true" ? "on" : "off"; return Ok("");
                case "PTP_STATE": return Ok(((int)PtpState()).ToString());
                case "SET_ENC": Settings["TRIGGER.ENCODER-RESOLUTION"] = Field("ENCODER_RESOLUTION"); return Ok("");
                case "SET_INTERVAL":
                    Settings["TRIGGER.INTERVAL"] = Field("VALUE");
                    if (Field("AUTO_SAVE_CONFIG") == "true") Save();
                    return Ok("");
                case "LOAD_SCRIPT":
                    if (data == null || Field("SIZE") != data.Length.ToString()) throw new InvalidParameterException(text);
                    Settings["SCRIPT.LOAD"] = data;
                    return Ok("");
                case "USER_STATE": return Ok("{\"NAME\":\"" + Name + "\",\"TYPE\":\"" + Type + "\",\"FEATURE_KEYS\":[]}");
                default: throw new InvalidCommandException(text);
            }
        }

        private static DmccResponse Ok(string payLoad) => new DmccResponse(payLoad, Encoding.UTF8.GetBytes(payLoad));

        private void Save() { Saved = new Dictionary<string, object>(Settings, StringComparer.OrdinalIgnoreCase); }

        private bool On(string key) => Settings.TryGetValue(key, out object v) && "on".Equals(v as string, StringComparison.OrdinalIgnoreCase);

        /// <summary>IEEE 1588 port state: Disabled 3, Master 6, Slave 9. Of the enabled readers that may lead, the lowest MAC is master.</summary>
        private int PtpState()
        {
            if (!On("PTP.ENABLE")) return 3;
            if (On("PTP.SLAVE-ONLY")) return 9;
            lock (ByMac) return ByMac.Values.Where(r => r.On("PTP.ENABLE") && !r.On("PTP.SLAVE-ONLY")).Min(r => r.Mac) == Mac ? 6 : 9;
        }

        /// <summary>The reader a trigger fires and, when it is a multiscan master, the readers on in its group.</summary>
        private List<Reader> Group()
        {
            object Get(Reader r, string key) { r.Settings.TryGetValue(key, out object v); return v; }
            lock (ByMac) return ByMac.Values.Where(r => r == this || "2".Equals(Get(this, "MULTISCAN.MODE")) && "1".Equals(Get(r, "MULTISCAN.MODE")) && Equals(Get(r, "MULTISCAN.GROUP-NAME"), Get(this, "MULTISCAN.GROUP-NAME"))).ToList();
        }

        /// <summary>A reboot drops every link; the reader is back a second later with the saved configuration.</summary>
        private void Reboot()
        {
            DataManSystem[] dropped;
            lock (this) { Settings = new Dictionary<string, object>(Saved, StringComparer.OrdinalIgnoreCase); Up = DateTime.Now.AddSeconds(1); dropped = Systems.ToArray(); Systems.Clear(); }
            foreach (DataManSystem s in dropped) s.Drop();
        }

        private static Image Load(byte[] data)
        {
            try { return Image.FromStream(new MemoryStream(data)); } catch (ArgumentException) { return null; }
        }

        /// <summary>Takes one image (the fed one or the reader's image file) and sends it to every connected system.</summary>
        private void Acquire(Image fed)
        {
            Image image = fed ?? Load(File.ReadAllBytes(ImageFile));
            var stream = new MemoryStream();
            int id;
            DataManSystem[] systems;
            lock (this)
            {
                Settings.TryGetValue("IMAGE.FORMAT", out object f);
                image.Save(stream, new[] { System.Drawing.Imaging.ImageFormat.Bmp, System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Png }[f as string == "1" ? 1 : f as string == "2" ? 2 : 0]);
                id = ++resultId;
                systems = Systems.ToArray();
            }
            foreach (DataManSystem s in systems) s.Deliver(id, new Bitmap(image), stream.ToArray());
        }
    }
}

namespace Cognex.DataMan.SDK.Discovery
{
    public class EthSystemDiscoverer
    {
        public delegate void SystemDiscoveredHandler(SystemInfo systemInfo);

        public event SystemDiscoveredHandler SystemDiscovered;
        public bool IsDiscovering { get; private set; }

        /// <summary>Reports every listed reader that is up, on the calling thread, before it returns.</summary>
        public void Discover()
        {
            IsDiscovering = true;
            foreach (Reader r in Reader.All())
                if (IsDiscovering && r.Up <= DateTime.Now) SystemDiscovered?.Invoke(new SystemInfo(r.Name, r.Type, r.Mac, r.Address, Reader.DmccPort));
            IsDiscovering = false;
        }

        public void Stop() { IsDiscovering = false; }

        public class SystemInfo
        {
            public SystemInfo() { }

            public SystemInfo(string name, string type, long macAddress, IPAddress ipAddress, int port)
            {
                Name = name; Type = type; MacAddress = macAddress; IPAddress = ipAddress; Port = port;
            }
            public string Name { get; }
            public string Type { get; }
            public long MacAddress { get; }
            public IPAddress IPAddress { get; }
            public int Port { get; }
            public override string ToString() => Name;
        }
    }
}

namespace Cognex.DataMan.SDK.Utils
{
    public struct ResultId
    {
        public ResultId(ResultTypes type, int id) { Type = type; Id = id; }
        public ResultTypes Type { get; }
        public int Id { get; }
    }

    public class SimpleResult
    {
        public SimpleResult(ResultId id, byte[] data) { Id = id; Data = data; }
        public ResultId Id { get; }
        public byte[] Data { get; }
        public string GetDataAsString() => Encoding.UTF8.GetString(Data);
    }

    public class ComplexResult
    {
        public ComplexResult(List<SimpleResult> simpleResults) { SimpleResults = simpleResults; }
        public List<SimpleResult> SimpleResults { get; }
    }

    public delegate void ComplexResultCompletedEventHandler(object sender, ComplexResult result);
    public delegate void SimpleResultDroppedEventHandler(object sender, SimpleResult result);

    /// <summary>Groups the simple results of one acquisition into a complex result of the wanted types; others are dropped.</summary>
    public class ResultCollector
    {
        public ResultCollector(DataManSystem system, ResultTypes types)
        {
            system.ResultArrived += (id, results) =>
            {
                foreach (SimpleResult r in results.Where(r => !types.HasFlag(r.Id.Type))) SimpleResultDropped?.Invoke(this, r);
                ComplexResultCompleted?.Invoke(this, new ComplexResult(results.Where(r => types.HasFlag(r.Id.Type)).ToList()));
            };
        }

        public event ComplexResultCompletedEventHandler ComplexResultCompleted;
        public event SimpleResultDroppedEventHandler SimpleResultDropped;
    }

    public static class Gui
    {
        public static Bitmap BytesToBitmap(byte[] data) => new Bitmap(new MemoryStream(data));
    }

    public class ResultPolygon
    {
        public Color Color;
        public Point[] Points;
    }

    public class ResultGraphics
    {
        public string OriginalSvgData;
        public List<ResultPolygon> Polygons = new List<ResultPolygon>();
    }

    public static class GraphicsResultParser
    {
        /// <summary>Reads the SVG's polygons (points and stroke colour), scaled from its viewBox to the image rectangle.</summary>
        public static ResultGraphics Parse(string svg, Rectangle image)
        {
            var doc = System.Xml.Linq.XDocument.Parse(svg);
            double[] box = ((string)doc.Root.Attribute("viewBox"))?.Split(' ', ',').Where(s => s != "").Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray() ?? new double[] { 0, 0, image.Width, image.Height };
            var result = new ResultGraphics { OriginalSvgData = svg };
            foreach (var e in doc.Descendants().Where(e => e.Name.LocalName == "polygon"))
                result.Polygons.Add(new ResultPolygon
                {
                    Color = ColorTranslator.FromHtml((string)e.Attribute("stroke") ?? "Black"),
                    Points = ((string)e.Attribute("points")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(xy => xy.Split(',').Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray())
                        .Select(v => new Point(image.X + (int)((v[0] - box[0]) * image.Width / box[2]), image.Y + (int)((v[1] - box[1]) * image.Height / box[3]))).ToArray()
                });
            return result;
        }
    }
}
