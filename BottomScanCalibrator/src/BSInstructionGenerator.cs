using System;
using System.Collections.Generic;
using System.Linq;

namespace BottomScanCalibrator
{
    /// <summary>
    /// Turns measured pan and tilt into per-leg height corrections for a four-leg frame; each list
    /// holds legs 1 to 4 in order.
    /// </summary>
    public abstract class BSInstructionGenerator
    {
        public static List<double> CalculateCorrections(int numDevices, double pan, 
            double tilt, double roll, 
            BSConstants.SystemLegs leg = BSConstants.SystemLegs.Leg4, bool hasMirror = true)
        {
            // The leg value is used as a one-based index into the four corrections, so anything
            // outside 1 to 4 is rejected.
            if((int)leg < 1 || (int)leg > 4) {
                throw new Exception("Leg must be 1 through 4");
            }

            // convert degrees to radians
            var panRad = pan * Math.PI / 180.0;
            var tiltRad = tilt * Math.PI / 180.0;
            
            // compute correction required for legs based on pan/tilt.
            var rotationAxisLength = BSConstants.FrontWidth + ((numDevices - BSConstants.StandardReaderCount) * BSConstants.InterCameraPitch);
            var correction = new List<double> { 0, 0, 0, 0 };
            // Pan lifts only legs 2 and 3, so legs 1 and 4 stay at zero before the shift.
            correction[1] += rotationAxisLength * Math.Sin(panRad);
            correction[2] += rotationAxisLength * Math.Sin(panRad);

            // make relative to the measured legs
            correction = correction.Select((val) => val - correction[((int)leg) - 1]).ToList();

            if (!hasMirror) {
                // flip sign of theta, since the mirror is gone, which causes negative effects (the
                // negative of the mirror movement effects.
                tiltRad *= -1;
            }

            var tiltCorrection = BSConstants.FrontToBackLength * Math.Sin(tiltRad);
            // Legs 1 and 2 take tilt by raising legs 3 and 4; legs 3 and 4 take it by lowering
            // legs 1 and 2.
            if ((int)leg < 3) {
                correction[2] += tiltCorrection;
                correction[3] += tiltCorrection;
            } else {
                correction[0] -= tiltCorrection;
                correction[1] -= tiltCorrection;
            }

            // Every correction is divided by FootScrewPitch in the same way as the resolution correction
            // below.
            return correction.Select((val)=>val / BSConstants.FootScrewPitch).ToList();
        }

        public static double CalculateResolutionCorrections(double dpmm, double targetDpmm,
            int sensorWidth, double f, double ps)
        {
            // Width seen at a distance d for a camera with sensor size S and focal length F is
            // d * S / 2 / F.
            double distance = (ps * sensorWidth / 2) / f;
            // The sensor width cancels, so current reduces to f / (ps * dpmm); dpmm and targetDpmm
            // must be nonzero.
            double current = sensorWidth / (2 * dpmm * distance);
            double target = sensorWidth / (2 * targetDpmm * distance);

            // Positive when dpmm is below targetDpmm.
            return (current - target) / BSConstants.FootScrewPitch;
        }
    }
}
