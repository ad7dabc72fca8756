/*
 * Holds the installation settings for a bottom scan setup as a mutable set of plain getter/setter
 * properties over private fields. The target resolution and its threshold are stored only in dpi.
 * The dpmm properties convert through BSConstants.ResolutionConversionParam on every read and
 * write, so either unit can be used without the two drifting apart. Apart from gain, every field
 * starts at its type default after construction.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BottomScanCalibrator
{
    /// <summary>
    /// Runtime serializers that honour this attribute write the private m_ fields, so the dpmm
    /// views are never stored and are simply computed from dpi again when read.
    /// </summary>
    [Serializable]
    public class BSInstallationParameters
    {
        private EncoderUtilities.EncoderResolution m_EncoderResolution;
        private int m_Exposure;
        private double m_Gain;
        private double m_MaxCodeLength_mm;
        /// <summary>
        /// This is the single backing store for the target resolution; both TargetResolution_dpi
        /// and TargetResolution_dpmm read and write it.
        /// </summary>
        private double m_targetResolution_dpi;
        private double m_targetResolutionThreshold_dpi;
        private double m_BeltSpeed_mps;
        private double m_MasterTriggerOnDelay_mm;
        private double m_MasterTriggerOffDelay_mm;
        private double m_MeasuredTriggerSourceDistance_mm;
        private string m_MRSGroupName;
        private BSInputType m_InputType;
        private BSDirection m_Direction;
        private BSSetupMode m_SetupMode;
        private CalibrationCheckerBoard m_CalibrationCheckerboard;

        public EncoderUtilities.EncoderResolution EncoderResolution
        {
            get { return m_EncoderResolution; }
            set { m_EncoderResolution = value; }
        }

        public int Exposure
        {
            get { return m_Exposure; }
            set { m_Exposure = value; }
        }

        public double Gain
        {
            get { return m_Gain; }
            set { m_Gain = value; }
        }

        public double MaxCodeLength_mm
        {
            get { return m_MaxCodeLength_mm; }
            set { m_MaxCodeLength_mm = value; }
        }

        public double TargetResolution_dpi
        {
            get { return this.m_targetResolution_dpi; }
            set { this.m_targetResolution_dpi = value; }
        }

        /// <summary>
        /// Get divides by the same constant that set multiplies by, so setting x and then reading
        /// it back returns x, up to floating point rounding.
        /// </summary>
        public double TargetResolution_dpmm
        {
            get { return this.TargetResolution_dpi / BSConstants.ResolutionConversionParam; }
            set { this.TargetResolution_dpi = value * BSConstants.ResolutionConversionParam; }
        }

        public double TargetResolutionThreshold_dpi
        {
            get { return m_targetResolutionThreshold_dpi; }
            set { m_targetResolutionThreshold_dpi = value; }
        }

        /// <summary>
        /// Applies the same conversion as TargetResolution_dpmm, but to the threshold field.
        /// </summary>
        public double TargetResolutionThreshold_dpmm
        {
            get { return this.TargetResolutionThreshold_dpi / BSConstants.ResolutionConversionParam; }
            set { this.TargetResolutionThreshold_dpi = value * BSConstants.ResolutionConversionParam; }
        }

        public double BeltSpeed_mps
        {
            get { return m_BeltSpeed_mps; }
            set { m_BeltSpeed_mps = value; }
        }

        public double MasterTriggerOnDelay_mm
        {
            get { return m_MasterTriggerOnDelay_mm; }
            set { m_MasterTriggerOnDelay_mm = value; }
        }

        public double MasterTriggerOffDelay_mm
        {
            get { return m_MasterTriggerOffDelay_mm; }
            set { m_MasterTriggerOffDelay_mm = value; }
        }

        public double MeasuredTriggerSourceDistance_mm
        {
            get { return m_MeasuredTriggerSourceDistance_mm; }
            set { m_MeasuredTriggerSourceDistance_mm = value; }
        }

        public string MRSGroupName
        {
            get { return m_MRSGroupName; }
            set { m_MRSGroupName = value; }
        }

        public BSInputType InputType
        {
            get { return m_InputType; }
            set { m_InputType = value; }
        }

        public BSDirection Direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        public BSSetupMode SetupMode
        {
            get { return m_SetupMode; }
            set { m_SetupMode = value; }
        }

        public CalibrationCheckerBoard CalibrationCheckerboard
        {
            get { return m_CalibrationCheckerboard; }
            set { m_CalibrationCheckerboard = value; }
        }

        /// <summary>
        /// Only gain gets a nonzero default; numeric fields start at zero, MRSGroupName at null,
        /// and the enum and checkerboard fields at their type defaults.
        /// </summary>
        public BSInstallationParameters()
        {
            this.m_Gain = 2.0;
        }
    }
}
