/*
 * Combines the per-reader calibration results into one system-wide result. The constructor sets
 * each system angle to the midpoint of the readers' minimum and maximum, and its differential to
 * half that range. It also stores each reader's offset from the midpoint, an averaged resolution
 * with the narrowest allowed DPI window, and field-of-view center statistics.
 * SystemToleranceStatus grades these values against BSConstants limits on first read and caches
 * any outcome other than Undefined.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BottomScanCalibrator {
    public class BSCalibratorSystemResult {
        private readonly double _systemPan;
        private readonly double _systemPanDiff;
        private readonly double _systemTilt;
        private readonly double _systemTiltDiff;
        private readonly double _systemConveyorRoll;
        private readonly double _systemRollDiff;
        private bool _isManualRollSet;
        private bool _isCustomRoiEnabled;
        private double _systemDpmm;
        private double _minSystemDpmm;
        private double _maxSystemDpmm;
        private readonly int _minFovCenter;
        private readonly int _maxFovCenter;
        private readonly double _avgFovCenter;
        private readonly double _systemTargGapCenterPosition;
        /// <summary>
        /// Settable after construction, but once SystemToleranceStatus has returned a non-Undefined
        /// value, a change here no longer affects it because that value is cached.
        /// </summary>
        private bool _enforcePosition;
        private readonly List<BSCalibratorAngleSet> _readerDifferentials;
        private BSToleranceStatus _systemToleranceStatus;
        public double SystemPan { get { return _systemPan; } }
        public double SystemPanDiff { get { return _systemPanDiff; } }
        public double SystemTilt { get { return _systemTilt; } }
        public double SystemTiltDiff { get { return _systemTiltDiff; } }
        public double SystemConveyorRoll { get { return _systemConveyorRoll; } }
        public double SystemRollDiff { get { return _systemRollDiff; } }
        public bool IsManualRollSet { get { return _isManualRollSet; } set { _isManualRollSet = value; } }
        public bool IsCustomRoiEnabled { get { return _isCustomRoiEnabled; } set { _isCustomRoiEnabled = value; } }
        /// <summary>
        /// Only DPMM is stored; the DPI getter and setter convert through
        /// ResolutionConversionParam, so both views always stay consistent.
        /// </summary>
        public double SystemDPI { get { return SystemDPMM * BSConstants.ResolutionConversionParam; } private set { SystemDPMM = value / BSConstants.ResolutionConversionParam; } }
        public double SystemDPMM { get { return _systemDpmm; } private set { _systemDpmm = value; } }
        public double MinSystemDPI { get { return MinSystemDPMM * BSConstants.ResolutionConversionParam; } private set { MinSystemDPMM = value / BSConstants.ResolutionConversionParam; } }
        public double MinSystemDPMM { get { return _minSystemDpmm; } private set { _minSystemDpmm = value; } }
        public double MaxSystemDPI { get { return MaxSystemDPMM * BSConstants.ResolutionConversionParam; } private set { MaxSystemDPMM = value / BSConstants.ResolutionConversionParam; } }
        public double MaxSystemDPMM { get { return _maxSystemDpmm; } private set { _maxSystemDpmm = value; } }
        public int MinFovCenter { get { return _minFovCenter; } }
        public int MaxFovCenter { get { return _maxFovCenter; } }
        public double AvgFovCenter { get { return _avgFovCenter; } }
        public double SystemTargGapCenterPosition { get { return _systemTargGapCenterPosition; } }
        public bool EnforcePosition { get { return _enforcePosition; } set { _enforcePosition = value; } }
        public List<BSCalibratorAngleSet> ReaderDifferentials { get { return _readerDifferentials; } }
        /// <summary>
        /// Positive roll maps to CW and negative to CCW; zero and NaN both fall through to None,
        /// since any comparison with NaN is false.
        /// </summary>
        public BSRollDirection SystemRollDirection {
            get {
                if(SystemConveyorRoll > 0)
                    return BSRollDirection.CW;
                else if(SystemConveyorRoll < 0)
                    return BSRollDirection.CCW;
                else
                    return BSRollDirection.None;
            }
        }
        public BSToleranceStatus SystemToleranceStatus {
            get {
                // Undefined doubles as the "not yet computed" marker, so an Undefined result is
                // recalculated on every read instead of being cached.
                if(_systemToleranceStatus != BSToleranceStatus.Undefined)
                    return _systemToleranceStatus;
                return _systemToleranceStatus = CalculateToleranceStatus();
            }
        }
        private BSToleranceStatus CalculateToleranceStatus() {
            // Each failed check ORs in its own flag, so several failures are reported together.
            // Each angle check adds |system| and its diff, which equals the largest absolute
            // reader angle: for reader pans −0.5 and 1.2 the midpoint is 0.35, the diff 0.85 and
            // the sum 1.2.
            BSToleranceStatus status = BSToleranceStatus.Undefined;

            //Ensure System Pan and its differentials have not exceeded 1.5 degrees
            if (!double.IsNaN(SystemPan) && (Math.Abs(SystemPan) + SystemPanDiff > BSConstants.Panmax))
                status |= BSToleranceStatus.FailPan;

            //Ensure System Tilt and its diferentials have not exceeded 1.5 degress
            if (!double.IsNaN(SystemTilt) && (Math.Abs(SystemTilt) + SystemTiltDiff > BSConstants.Tiltmax))
                status |= BSToleranceStatus.FailTilt;

            //Ensure the positional offset is not greater than 50mm
            if (EnforcePosition) {
                // A positive offset, where the average FOV center lies past the target gap
                // position, gives FailPositionDown; a negative one gives FailPositionUp. For
                // example, 480 − 400 = 80 fails downward if the limit is below 80.
                double positionOffset = AvgFovCenter - SystemTargGapCenterPosition;
                if(Math.Abs(positionOffset) > BSConstants.GapCenterPositionDevMax)
                    if (positionOffset < 0)
                        status |= BSToleranceStatus.FailPositionUp;
                    else
                        status |= BSToleranceStatus.FailPositionDown;
            }

            //Ensure DPMM is within a tolerable range
            if(!double.IsNaN(SystemDPMM)) {
                // If the readers' DPI windows do not overlap, Min exceeds Max and every DPMM
                // fails: a value not above Max must then be below Min.
                if(SystemDPMM > MaxSystemDPMM)
                    status |= BSToleranceStatus.FailResolution;
                else if(SystemDPMM < MinSystemDPMM)
                    status |= BSToleranceStatus.FailResolution;
            }

            //Ensure the conveyor roll and its differentials have not exceeded 1 degree
            if(!double.IsNaN(SystemConveyorRoll) && (Math.Abs(SystemConveyorRoll) + SystemRollDiff > BSConstants.Rollmax))
                status |= BSToleranceStatus.FailRoll;

            // A single Critical flag is raised if any reader's offset from the system midpoint
            // exceeds the per-axis limit; the else-if chain stops at the first axis found.
            if(_readerDifferentials.Any(r => Math.Abs(r.Pan) > BSConstants.Panmax))
                status |= BSToleranceStatus.Critical;
            else if(_readerDifferentials.Any(r => Math.Abs(r.Tilt) > BSConstants.Tiltmax))
                status |= BSToleranceStatus.Critical;
            else if(_readerDifferentials.Any(r => Math.Abs(r.ConveyorRoll) > BSConstants.Rollmax))
                status |= BSToleranceStatus.Critical;

            // Failures are returned even when some other value is NaN.
            if(status != BSToleranceStatus.Undefined)
                return status;

            // With no failure but a missing measurement, the outcome stays Undefined rather than
            // Pass.
            if(double.IsNaN(SystemTilt) || double.IsNaN(SystemPan) || double.IsNaN(SystemConveyorRoll) || double.IsNaN(SystemDPMM))
                return BSToleranceStatus.Undefined;

            return BSToleranceStatus.Pass;
        }
        /// <summary>
        /// calResults must be non-empty: the LINQ Min, Max and Average calls throw on an empty
        /// sequence, and so does calResults[0].
        /// </summary>
        public BSCalibratorSystemResult(List<BSCalibratorResult> calResults) {
            _readerDifferentials = new List<BSCalibratorAngleSet>();

            BSCalibratorAngleSet min = new BSCalibratorAngleSet() {
                Pan = calResults.Select(c => c.Angles.Pan).Min(),
                Tilt = calResults.Select(c => c.Angles.Tilt).Min(),
                ConveyorRoll = calResults.Select(c => c.Angles.ConveyorRoll).Min()
            };

            BSCalibratorAngleSet max = new BSCalibratorAngleSet() {
                Pan = calResults.Select(c => c.Angles.Pan).Max(),
                Tilt = calResults.Select(c => c.Angles.Tilt).Max(),
                ConveyorRoll = calResults.Select(c => c.Angles.ConveyorRoll).Max()
            };

            // The narrowest window across readers: the highest lower bound and the lowest upper
            // bound. Windows of 200±20 and 210±15 give 195 to 220.
            MinSystemDPI = calResults.Select(c => c.TargetDPI - c.TargetDPIThreshold).Max();
            MaxSystemDPI = calResults.Select(c => c.TargetDPI + c.TargetDPIThreshold).Min();

            _systemPan = (min.Pan + max.Pan) / 2;
            // Reads SystemPan, so it must follow the assignment above; for pans −0.5 and 1.2 this
            // gives 1.2 − 0.35 = 0.85.
            _systemPanDiff = max.Pan - SystemPan;

            _systemTilt = (min.Tilt + max.Tilt) / 2;
            _systemTiltDiff = max.Tilt - SystemTilt;

            _systemConveyorRoll = (min.ConveyorRoll + max.ConveyorRoll) / 2;
            _systemRollDiff = max.ConveyorRoll - SystemConveyorRoll;

            // Offsets are relative to the midpoints computed above and follow calResults order.
            foreach(BSCalibratorResult res in calResults) {
                ReaderDifferentials.Add(new BSCalibratorAngleSet() {
                    Pan = res.Angles.Pan - SystemPan,
                    Tilt = res.Angles.Tilt - SystemTilt,
                    ConveyorRoll = res.Angles.ConveyorRoll - SystemConveyorRoll
                });
            }

            List<double> dpmm = calResults.Select(c => c.DPMM).ToList();
            SystemDPMM = (dpmm.Count == 0) ? 0 : dpmm.Average();
            _minFovCenter = calResults.Select(c => c.FovCenter).Min();
            _maxFovCenter = calResults.Select(c => c.FovCenter).Max();
            // Min and max stay integers, but the average is a double, so it can fall between
            // readers' FOV centers.
            _avgFovCenter = calResults.Average(c => c.FovCenter);
            // The target gap position and the EnforcePosition flag come from the first reader
            // only; the other readers' values are ignored.
            _systemTargGapCenterPosition = calResults[0].TargetGapCenterPosition;
            EnforcePosition = calResults[0].EnforcePosition;
        }
    }
}
