/*
 * Reads embedded manifest resources from an assembly, matched by name suffix, as raw bytes or as
 * UTF-8 text.
 */
using BottomScanCalibrator.Properties;
using Cognex.VisionPro;
using Cognex.VisionPro.CalibFix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BottomScanCalibrator.Resources
{
    public static class Utilities
    {
        public static string ExtractTextFromEmbeddedResourceFile(this Assembly assembly, string filename)
        {
            return Encoding.UTF8.GetString(assembly.GetResourceFileBytes(filename));
        }

        public static string ExtractTextFromEmbeddedResourceFile(string filename)
        {
            // GetExecutingAssembly resolves to the assembly that holds this class.
            return Encoding.UTF8.GetString(Assembly.GetExecutingAssembly().GetResourceFileBytes(filename));
        }

        public static byte[] GetResourceFileBytes(this Assembly assembly, string filename)
        {
            // Single throws if no resource name, or more than one, ends with the given filename.
            string name = assembly
                .GetManifestResourceNames()
                .Single(file => file.EndsWith(filename));

            using (var stream = assembly.GetManifestResourceStream(name))
            using (var memoryStream = new MemoryStream())
            {
                // A null stream produces an empty array and no exception.
                stream?.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
