/*
 * Holds the data for one QC report: site and line details, the user, comments, installation and
 * system parameters, the static result, leg corrections, final settings and calibration checks.
 * The constructor fixes where the report is stored and stamps it with the local creation time.
 * UserDataValid checks that the user-entered fields are filled before the report is used.
 * GetHtmlPage serializes the object to JSON and then walks that JSON recursively, so every
 * serialized property appears in the page and JsonIgnore properties are left out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using BottomScanCalibrator;
using BottomScanCalibrator.Parameters;

namespace BottomScanSetupTool
{
    public class ReportData
    {
        private string _siteName;
        private string _siteLoc;
        private string _lineName;
        private string _lineLoc;
        /// <summary>
        /// Nullable so that an unanswered question stays distinct from "no"; UserDataValid accepts
        /// true or false but not null.
        /// </summary>
        private bool? _wasSystemAnchoredToFloor;
        private string _timestamp;

        private string _comments;

        private BSInstallationParameters _appParams;

        private MeasurementSystem _currentMeasurementUnits;

        private SystemResult _staticResult;

        private string[] _legCorrections;

        private Dictionary<string, string> _finalSettings;

        private Dictionary<string, BSCameraParameters> _perReaderSettings;

        /// <summary>
        /// Set once in the constructor; JsonIgnore keeps it out of both the JSON and the HTML page.
        /// </summary>
        [JsonIgnore] public string FolderPath { get; } //Do not serialize

        public string SiteName
        {
            get => _siteName;
            set => _siteName = value;
        }

        public string SiteLoc
        {
            get => _siteLoc;
            set => _siteLoc = value;
        }

        public string LineName
        {
            get => _lineName;
            set => _lineName = value;
        }

        public string LineLoc
        {
            get => _lineLoc;
            set => _lineLoc = value;
        }

        public bool? WasSystemAnchoredToFloor
        {
            get => _wasSystemAnchoredToFloor;
            set => _wasSystemAnchoredToFloor = value;
        }

        public string Timestamp
        {
            get => _timestamp;
            set => _timestamp = value;
        }

        public string Username { get; set; }

        public string Comments
        {
            get => _comments;
            set => _comments = value;
        }

        public BSInstallationParameters ApplicationParameters
        {
            get => _appParams;
            set => _appParams = value;
        }

        public MeasurementSystem CurrentUnits
        {
            get => _currentMeasurementUnits;
            set => _currentMeasurementUnits = value;
        }

        public SystemResult StaticResult
        {
            get => _staticResult;
            set => _staticResult = value;
        }

        public string[] LegCorrections
        {
            get => _legCorrections;
            set => _legCorrections = value;
        }

        /// <summary>
        /// Dictionaries serialize as JSON objects, so in the HTML each key becomes a row header
        /// with its value in a nested cell.
        /// </summary>
        public Dictionary<string, string> FinalSettings
        {
            get => _finalSettings;
            set => _finalSettings = value;
        }

        public Dictionary<string, BSCameraParameters> PerReaderFinalSettings
        {
            get => _perReaderSettings;
            set => _perReaderSettings = value;
        }

        /// <summary>
        /// Comments, Timestamp and the result and settings properties are not checked here; blank
        /// or whitespace-only strings fail the check.
        /// </summary>
        [JsonIgnore] public bool UserDataValid => !string.IsNullOrWhiteSpace(SiteName) && !string.IsNullOrWhiteSpace(SiteLoc) &&
                                                  !string.IsNullOrWhiteSpace(LineName) && !string.IsNullOrWhiteSpace(LineLoc) &&
                                                  !string.IsNullOrWhiteSpace(Username) &&
                                                  WasSystemAnchoredToFloor.HasValue && ApplicationParameters != null;

        public Dictionary<string, List<CalibrationCheck>> CalibrationChecks { get; set; }

        public BSSystemParameters SystemParameters { get; set; }

        public ReportData()
        {
            // The folder is the user's Personal folder, then DirectoryMgr.ReportRootDir, then
            // "Pending".
            FolderPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                DirectoryMgr.ReportRootDir,
                "Pending"); //path where QC report is stored

            while (true)
            {
                // Local time, month first, using hyphens and an underscore instead of slashes or
                // colons; the invariant culture keeps the result independent of regional settings.
                Timestamp = DateTime.Now.ToString("MM-dd-yyyy_HH-mm-ss", CultureInfo.InvariantCulture);

                break;
            }
        }

        /// <summary>
        /// The report body between Resources.hmtlBeg and htmlEnd: every serialized field as a table
        /// row, nested objects as nested tables, enums by name.
        /// </summary>
        public string GetHtmlPage() => Html(JObject.FromObject(this, new JsonSerializer { Converters = { new StringEnumConverter() } }));

        /// <summary>
        /// Objects become bordered tables, arrays put each element on its own line, and anything
        /// else is HTML-encoded text. For example, {"A":1,"B":[2,3]} gives &lt;table
        /// border="1"&gt;&lt;tr&gt;&lt;th&gt;A&lt;/th&gt;&lt;td&gt;1&lt;/td&gt;&lt;/tr&gt;&lt;tr&gt;&lt;th&gt;B&lt;/th&gt;&lt;td&gt;2&lt;br&gt;3&lt;br&gt;&lt;/td&gt;&lt;/tr&gt;&lt;/table&gt;.
        /// An empty array gives an empty string.
        /// </summary>
        static string Html(JToken t) => t is JObject o
            ? "<table border=\"1\">" + string.Concat(o.Properties().Select(p => "<tr><th>" + WebUtility.HtmlEncode(p.Name) + "</th><td>" + Html(p.Value) + "</td></tr>")) + "</table>"
            : t is JArray a ? string.Concat(a.Select(x => Html(x) + "<br>")) : WebUtility.HtmlEncode(t.ToString());
    }
}
