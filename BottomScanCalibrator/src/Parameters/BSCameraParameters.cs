/*
 * Holds optional camera settings in nullable fields behind plain properties and converts them to
 * and from camelCase JSON through one shared static serializer. UpdateFromJson merges a JSON
 * string into the existing object, overwriting only the keys it contains, then folds the obsolete
 * EnableUpload flag into the slice and result upload flags. GetJson writes the indented text,
 * leaving out every null setting and writing enums by name, and GetJsonBytes encodes that text as
 * UTF-8. JSON keys that match no property are kept in AdditionalData and written back out, so
 * unknown settings survive a read and write.
 */
using BottomScanCalibrator.Parameters;
using Cognex.VisionPro.ImageProcessing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BottomScanCalibrator.Parameters
{
    /// <summary>
    /// Methods to parse camera params from json string and vice versa
    /// </summary>
    public class BSCameraParameters
    {
        #region Static fields

        /// <summary>
        /// Serializer for camera parameters
        /// <para>
        /// Sets Formatting to indented and specifies naming strategy. Enums are serialized as strings
        /// and null values are omitted.
        /// </para>
        /// </summary>
        private static readonly JsonSerializer Serializer;

        #endregion

        #region Private fields

        /// <summary>
        /// Each setting is nullable so that null can mean not set: GetJson omits it, and because
        /// null JSON values are ignored on reading too, a JSON null cannot clear a value once it is
        /// set.
        /// </summary>
        private bool? _stitcherDiagnostics;
        private bool? _processDiagnostics;
        private bool? _enableUpload;
        private bool? _enableUploadSlice;
        private bool? _enableUploadResult;
        private bool? _clearImage;
        private int? _roiHeight;
        private int? _decoderImageOverlap;
        private double? _stitcherTimeoutMs;
        private int? _transX;
        private int? _transY;
        private double? _imgResDPI;
        private bool? _perspective;
        private MatchingSearchMode? _matchingSearchMode;
        private int? _maxNumberOfMatches;
        private int? _localMatchingSearchSizeX;
        private int? _localMatchingSearchSizeY;
        private int? _exhaustiveMatchingSearchSizeX;
        private int? _exhaustiveMatchingSearchSizeY;
        private string _staticTimestamp;
        private bool? _doTraining;
        private int? _imageShiftX;
        private int? _imageShiftY;

        /// <summary>
        /// Null until a read meets an unmatched key or a caller assigns it; a null dictionary adds
        /// nothing to the output.
        /// </summary>
        private IDictionary<string, JToken> _additionalData;

        #endregion

        #region Static constructor
        /// <summary>
        /// Static initializer
        /// </summary>
        static BSCameraParameters()
        {
            // CreateDefault starts from any global JsonConvert.DefaultSettings and applies these
            // settings over them; NullValueHandling.Ignore acts both when writing and when
            // reading.
            Serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                },
                Converters = new List<JsonConverter>
                {
                    new StringEnumConverter()
                },
                NullValueHandling = NullValueHandling.Ignore,
            });
        }
        #endregion

        #region Public properties

        public bool? StitcherDiagnostics
        {
            get { return _stitcherDiagnostics; }
            set { _stitcherDiagnostics = value; }
        }

        public bool? ProcessDiagnostics
        {
            get { return _processDiagnostics; }
            set { _processDiagnostics = value; }
        }

        /// <summary>
        /// Enables both slice and result upload
        /// </summary>
        [Obsolete("EnableUpload is deprecated. Please use EnableUploadSlice and/or EnableUploadResult instead.")]
        public bool? EnableUpload
        {
            // Set only from outside; after UpdateFromJson runs the migration this is either still
            // null or false, so reading it later does not tell whether upload was requested.
            get { return _enableUpload; }
            set { _enableUpload = value; }
        }

        public bool? EnableUploadSlice
        {
            get { return _enableUploadSlice; }
            set { _enableUploadSlice = value; }
        }

        public bool? EnableUploadResult
        {
            get { return _enableUploadResult; }
            set { _enableUploadResult = value; }
        }

        public bool? ClearImage
        {
            get { return _clearImage; }
            set { _clearImage = value; }
        }

        public int? RoiHeight
        {
            get { return _roiHeight; }
            set { _roiHeight = value; }
        }

        public virtual int? DecoderImageOverlap
        {
            get { return _decoderImageOverlap; }
            set { _decoderImageOverlap = value; }
        }

        public double? StitcherTimeoutMs
        {
            get { return _stitcherTimeoutMs; }
            set { _stitcherTimeoutMs = value; }
        }

        public int? TransX
        {
            get { return _transX; }
            set { _transX = value; }
        }

        public virtual int? TransY
        {
            get { return _transY; }
            set { _transY = value; }
        }

        public double? ImgResDPI
        {
            get { return _imgResDPI; }
            set { _imgResDPI = value; }
        }

        public bool? Perspective
        {
            get { return _perspective; }
            set { _perspective = value; }
        }

        /// <summary>
        /// StringEnumConverter writes this as the member name and also accepts a number when
        /// reading.
        /// </summary>
        public MatchingSearchMode? MatchingSearchMode
        {
            get { return _matchingSearchMode; }
            set { _matchingSearchMode = value; }
        }

        public int? MaxNumberOfMatches
        {
            get { return _maxNumberOfMatches; }
            set { _maxNumberOfMatches = value; }
        }

        public int? LocalMatchingSearchSizeX
        {
            get { return _localMatchingSearchSizeX; }
            set { _localMatchingSearchSizeX = value; }
        }

        public int? LocalMatchingSearchSizeY
        {
            get { return _localMatchingSearchSizeY; }
            set { _localMatchingSearchSizeY = value; }
        }

        public int? ExhaustiveMatchingSearchSizeX
        {
            get { return _exhaustiveMatchingSearchSizeX; }
            set { _exhaustiveMatchingSearchSizeX = value; }
        }
        public int? ExhaustiveMatchingSearchSizeY
        {
            get { return _exhaustiveMatchingSearchSizeY; }
            set { _exhaustiveMatchingSearchSizeY = value; }
        }

        public string StaticTimestamp
        {
            get { return _staticTimestamp; }
            set { _staticTimestamp = value; }
        }

        public bool? DoTraining
        {
            get { return _doTraining; }
            set { _doTraining = value; }
        }

        public int? ImageShiftX
        {
            get { return _imageShiftX; }
            set { _imageShiftX = value; }
        }

        public int? ImageShiftY
        {
            get { return _imageShiftY; }
            set { _imageShiftY = value; }
        }

        /// <summary>
        /// With JsonExtensionData, Json.NET fills this dictionary with unmatched keys and
        /// serializes its entries as if they were properties of this object.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalData
        {
            get { return _additionalData; }
            set { _additionalData = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes new camera parameters object
        /// </summary>
        public BSCameraParameters()
        {

        }

        /// <summary>
        /// Initializes new camera parameters object and populates it with data
        /// from JSON-string
        /// </summary>
        /// <param name="json">JSON-string with parameters data.</param>
        public BSCameraParameters(string json)
        {
            // Null or empty json leaves every setting null, the same as the parameterless
            // constructor.
            UpdateFromJson(json);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Read and populate camera parameters from JSON-string.
        /// </summary>
        /// <param name="json">
        /// JSON-string with parameters.
        /// </param>
        public void UpdateFromJson(string json)
        {
            // Null or empty input returns before parsing, so neither the JSON reader nor the
            // EnableUpload migration runs.
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                // Populate overwrites only properties present in the JSON, matching names
                // case-insensitively, and keeps all others; invalid JSON throws, and properties
                // set before the error stay changed.
                Serializer.Populate(reader, this);
                // Runs after each merge so that a legacy flag arriving in this JSON is migrated.
                // Example: {"enableUpload":true,"enableUploadResult":false} on a fresh object
                // leaves slice true, result false and EnableUpload false.
                ApplyDeprecatedEnableUpload();
            }
        }

        /// <summary>
        /// Returns a JSON string representation of the camera parameters.
        /// </summary>
        public string GetJson()
        {
            using (var jsonString = new StringWriter(new StringBuilder(), CultureInfo.InvariantCulture))
            using (var writer = new JsonTextWriter(jsonString))
            {
                // Copies the serializer's indented formatting onto this writer so the output is
                // multi-line.
                writer.Formatting = Serializer.Formatting;

                Serializer.Serialize(writer, this, typeof(BSCameraParameters));
                return jsonString.ToString();
            }
        }

        /// <summary>
        /// Returns a JSON string representation of the camera parameters encoded
        /// in UTF-8 as byte array.
        /// </summary>
        public byte[] GetJsonBytes()
        {
            // Encoding.UTF8.GetBytes adds no byte order mark, so the array holds only the encoded
            // text.
            return Encoding.UTF8.GetBytes(GetJson());
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Provides backwards compatibility: transfers the deprecated upload flag to
        /// slice and result upload where those are not set, then resets it.
        /// </summary>
        private void ApplyDeprecatedEnableUpload()
        {
            // Without a legacy value there is nothing to migrate, and EnableUpload stays null so
            // GetJson leaves it out.
            if (EnableUpload == null)
            {
                return;
            }

            // Only a flag that is still null takes the legacy value, so an explicit slice or
            // result setting, from this JSON or an earlier one, wins.
            if (EnableUploadSlice == null)
            {
                EnableUploadSlice = EnableUpload;
            }

            if (EnableUploadResult == null)
            {
                EnableUploadResult = EnableUpload;
            }

            // Reset to false, not null, so GetJson afterwards writes enableUpload as false; a
            // later read without that key migrates false again, which still touches only null
            // flags.
            EnableUpload = false;
        }
        #endregion
    }
}
