/*
 * Converts between encoder PPR settings and millimetres of travel per pulse over a fixed 304.8 mm
 * circumference, and picks the coarsest setting whose per-pulse travel is below a limit.
 * ConvertToMm underlies the selection and the labels, and the FOV overload turns pixels into
 * millimetres before delegating.
 */
using System;

namespace BottomScanCalibrator
{
    public static class EncoderUtilities
    {
        public enum EncoderResolution
        {
            Automatic = 0,
            PPR_1 = 1,
            PPR_2 = 2,
            PPR_3 = 3,
            PPR_4 = 4,
            PPR_5 = 5,
            PPR_6 = 6,
            PPR_7 = 7,
            PPR_8 = 8,
            PPR_9 = 9,
            PPR_10 = 10,
            PPR_12 = 12,
            PPR_15 = 15,
            PPR_16 = 16,
            PPR_18 = 18,
            PPR_20 = 20,
            PPR_24 = 24,
            PPR_30 = 30,
            PPR_36 = 36,
            PPR_40 = 40,
            PPR_48 = 48,
            PPR_60 = 60,
            PPR_80 = 80,
            PPR_120 = 120,
            PPR_192 = 192,
            PPR_240 = 240,
        }

        public const double EncoderCircumference_mm = 304.8;

        /// <summary>
        /// Enum.GetValues returns members sorted by value, so the search below runs from Automatic
        /// through PPR_1 (coarsest) to PPR_240 (finest).
        /// </summary>
        private static readonly EncoderResolution[] _allResolutions = (EncoderResolution[])Enum.GetValues(typeof(EncoderResolution));

        public static double ConvertToMm(this EncoderResolution encoderResPpr)
        {
            // For example, PPR_24 gives 12.7 mm; for Automatic the double division by zero gives
            // infinity and does not throw.
            return EncoderCircumference_mm / (int)encoderResPpr;
        }

        public static EncoderResolution ConvertMmToEncoderTicks(double encoderResMm)
        {
            // The cast truncates, so 10 mm gives 30.48 and then PPR_30.
            return (EncoderResolution)(int)(EncoderCircumference_mm / encoderResMm);
        }

        public static EncoderResolution GetNearestLargerEncoderTickSetting(double maxInterval_mm)
        {
            for (var i = 0; i < _allResolutions.Length; i++)
            {
                EncoderResolution encoderRes = _allResolutions[i];
                // Automatic's infinite travel never passes this test. With a 10 mm limit, PPR_30
                // (10.16 mm) is skipped and PPR_36 (8.4667 mm) is returned.
                if (encoderRes.ConvertToMm() < maxInterval_mm)
                    return encoderRes;
            }
            // This is reached when the limit is at or below 1.27 mm, which is PPR_240's travel.
            throw new Exception("Meter is too small! (If you're seeing this error, then you're in trouble)");
        }

        public static EncoderResolution GetNearestLargerEncoderTickSetting(double minFovHeight, double opticalResolution_dpmm)
        {
            // With 1000 px at 10 per mm, this gives 93.6 mm and returns PPR_4 (76.2 mm).
            return GetNearestLargerEncoderTickSetting((minFovHeight - 64) / opticalResolution_dpmm);
        }

        public static string GetLabel(this EncoderResolution encoderResolution)
        {
            // For example, PPR_24 shows as "24 PPR | 12.7000 mm".
            return encoderResolution == 0 ? "**Automatic**" : $"{(int)encoderResolution} PPR | {encoderResolution.ConvertToMm().ToString("F4")} mm";
        }
    }
}
