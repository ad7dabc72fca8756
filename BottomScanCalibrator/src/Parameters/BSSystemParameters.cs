using BottomScanCalibrator.Parameters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Text;

namespace BottomScanCalibrator.Parameters
{
    /// <summary>
    /// Represents system parameter settings.
    /// </summary>
    public class BSSystemParameters
    {
        #region Properties

        /// <summary>
        /// FoV height in pixel
        /// </summary>
        public virtual int FoVHeight_px { get; set; }

        /// <summary>
        /// Optical resolution in dpmm
        /// </summary>
        public virtual double OpticalResolution_dpmm { get; set; }

        /// <summary>
        /// The interval of Acquistion
        /// </summary>
        public int AcqInterval_um { get; set; }

        /// <summary>
        /// The acquisition interval time
        /// </summary>
        public double AcqInterval_ms { get => AcqInterval_um / 1000.0 / BeltSpeed_mps; }

        /// <summary>
        /// Minimum movement interval of belt to trigger encoders(falling side of Pulse) 
        /// </summary>
        public int EncoderResolution_um { get; set; }

        /// <summary>
        /// Belt Speed in m/s
        /// </summary>
        public virtual double BeltSpeed_mps { get; set; }

        /// <summary>
        /// Type of line scan sensor.
        /// </summary>
        public virtual String DeviceType { get; set; }


        /// <summary>
        /// Minimum movement interval of belt to trigger encoders(falling side of Pulse) in mm 
        /// </summary>
        public  virtual double EncoderResolution_mm { get => EncoderResolution_um / 1000d; set => EncoderResolution_um = (int)Math.Round(value * 1000d); }

        /// <summary>
        /// Exposure in micro second
        /// </summary>
        public virtual int Exposure_us { get; set; }

        /// <summary>
        /// Gain in db
        /// </summary>
        public double Gain { get; set; }

        /// <summary>
        /// TriggerStartDelay in Encoder Resolution
        /// </summary>
        public int TriggerStartDelay { get; set; }

        /// <summary>
        /// TriggerEndDelay in Encoder Resolution
        /// </summary>
        public int TriggerEndDelay { get; set; }
        #endregion
        /// <summary>
        /// Calculates the timeout for decoding the slice
        /// </summary>
        /// <param name="decoderImageOverlap_px">Size of the overlapp between decoded images in pixels</param>
        /// <returns>The timeout for decoding the slice in milliseconds</returns>
        public int GetDecoderTimeout_ms(int decoderImageOverlap_px) => (int)Math.Round(((BSConstants.RoiHeight - FoVHeight_px) - decoderImageOverlap_px) / OpticalResolution_dpmm / BeltSpeed_mps - BSConstants.DecoderTimeoutOverhead_ms);

    }


}
