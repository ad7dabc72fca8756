using Cognex.VisionPro;
using Cognex.VisionPro.CalibFix;
using Cognex.VisionPro.ImageProcessing;
using Cognex.VisionPro3D;
using System;


namespace BottomScanCalibrator
{
    /// <summary>
    /// Defines a record with all parameters needed to interpret checkerboard calibration images in a cal file
    /// </summary>
    public class CalibrationCheckerBoard
    {
        protected bool Equals(CalibrationCheckerBoard other)
        {
            // Equality compares all seven board parameters, so two boards that differ only in code
            // layout are treated as different targets.
            return GridPitch.Equals(other.GridPitch) && Width == other.Width && Height == other.Height &&
                   CodePitch == other.CodePitch && CodeBlockSize == other.CodeBlockSize &&
                   Offset.Equals(other.Offset) && ActualSize.Equals(other.ActualSize);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match keeps a subclass instance from comparing equal to a base instance,
            // so equality stays symmetric.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CalibrationCheckerBoard) obj);
        }

        /// <summary>
        /// Hashes five of the seven fields Equals compares, so equal boards land in the same bucket;
        /// unchecked lets the multiply wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = GridPitch.GetHashCode();
                hashCode = (hashCode * 397) ^ Width;
                hashCode = (hashCode * 397) ^ Height;
                hashCode = (hashCode * 397) ^ CodePitch;
                hashCode = (hashCode * 397) ^ CodeBlockSize;
                return hashCode;
            }
        }

        /// <summary>
        /// Routes through object.Equals, which handles null on either side before reaching the
        /// typed comparison.
        /// </summary>
        public static bool operator ==(CalibrationCheckerBoard left, CalibrationCheckerBoard right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CalibrationCheckerBoard left, CalibrationCheckerBoard right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Grid spacing in mm (center to center
        /// </summary>
        public double GridPitch { get; set; } = 5;

        /// <summary>
        /// Column count of checkerboard corners (2 less that the total number of columns on the board
        /// </summary>
        public int Width { get; set; } = 665;

        /// <summary>
        /// Row count of checkerboard corners (2 less that the total number of rows on the board
        /// </summary>
        public int Height { get; set; } = 450;

        /// <summary>
        /// Pitch of col/row filler blocks between the data matrix codes
        /// Set to -1 if cal file is an old version without codes, otherwise value must be greater than CodeBlockSize
        /// </summary>
        public int CodePitch { get; set; } = 10;

        /// <summary>
        /// Size in grid spaces of each filler block
        /// </summary>
        public int CodeBlockSize { get; set; } = 2;

        /// <summary>
        /// Offset in mm of the first grid corner from the board edge
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// Printed size of the board in mm
        /// </summary>
        public double ActualSize { get; set; }
    }
}
