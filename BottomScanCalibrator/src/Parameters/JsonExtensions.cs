using System;
using Newtonsoft.Json.Linq;

namespace BottomScanCalibrator.Parameters
{
    public static class JsonExtensions
    {
        public static void TruncateJsonValue(this JObject jObject, string name, int numDigits)
        {
            var jToken = jObject.GetValue(name, StringComparison.OrdinalIgnoreCase);
            if (jToken != null)
            {
                // The value goes through decimal so the rounded result keeps exactly numDigits
                // places, e.g. 1.23456 with two digits is written as 1.23; midpoints round away
                // from zero.
                var val = Math.Round((decimal)jToken.Value<double>(), numDigits, MidpointRounding.AwayFromZero);
                // Replacing the token itself keeps the existing property under its stored casing
                // instead of adding a second property with the requested casing.
                jToken.Replace(val);
            }
        }
    }
}
