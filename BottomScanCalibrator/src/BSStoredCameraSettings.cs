/*
 * Serializable snapshot of a DataMan reader's communication and format scripts, output and image
 * settings, and the discovery info identifying it.
 */
using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Utils;

namespace BottomScanCalibrator
{
    [System.Serializable]
    public class BSStoredCameraSettings
    {
        public byte[] CommScript;
        public Status CommScriptEnabled;
        public FormatMode FormatMode;
        public byte[] FormatScript;
        public ImageFormat ImageFormat;
        public ImageSize ImageSize;
        public BSSystemInfoWrapper SysInfoForRestore;
    }
}
