using System;
using System.Collections.Generic;
using System.Linq;

namespace BottomScanCalibrator
{
    public class StitcherCalibrationResult
    {
        private int _recommendedTransY;
        private double _finalScore;
        private IEnumerable<double> _sliceScores;
        private List<CalibrationPoint> _calibrationPoints;

        public int RecommendedTransY
        {
            get { return _recommendedTransY; }
            set { _recommendedTransY = value; }
        }

        public double FinalScore
        {
            get { return _finalScore; }
            set { _finalScore = value; }
        }

        public IEnumerable<double> SliceScores
        {
            get { return _sliceScores; }
            set { _sliceScores = value; }
        }

        /// <summary>
        /// Need to have raised this to the power of two since we raise the slice score
        /// to the power of two before using it so the user can end up with the same number
        /// both times. We raise them here since we raised the slice scores already.
        /// </summary>
        public bool Pass
        {
            // Copying into a local means the check reads one snapshot even if SliceScores is
            // replaced meanwhile.
            get {
                var localSliceScores = SliceScores;
                // Null scores fail, while an empty sequence passes. A score of exactly 0 is
                // allowed through; any other must reach 0.64.
                return localSliceScores?.All(sliceScore => sliceScore == 0 || sliceScore >= Math.Pow(BSConstants.TrainingThreshold, 2)) ?? false;
            }
        }

        public List<CalibrationPoint> CalibrationPoints
        {
            get { return _calibrationPoints; }
            set { _calibrationPoints = value; }
        }
    }
}
