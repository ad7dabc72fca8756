/*
 * Holds one calibration target point: its position in millimetres, where it was seen in the image
 * in pixels, which vertical third of the image it lies in, and its found status.
 */
namespace BottomScanCalibrator
{
    public class CalibrationPoint
    {
        private double _x;
        private double _y;
        private double _xPixel;
        private double _yPixel;
        private FoundStatus _foundStatus;

        public double X_mm
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y_mm
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// Pixel coordinates are doubles, so sub-pixel positions can be stored.
        /// </summary>
        public double X_pixel
        {
            get { return _xPixel; }
            set { _xPixel = value; }
        }

        public double Y_pixel
        {
            get { return _yPixel; }
            set { _yPixel = value; }
        }

        /// <summary>
        /// Vertical third of the image the point lies in: 0 top, 1 middle, 2 bottom.
        /// </summary>
        public int GridPositionY { get; set; }

        /// <summary>
        /// Plain stored value; nothing here checks it against the coordinates.
        /// </summary>
        public FoundStatus Found
        {
            get { return _foundStatus; }
            set { _foundStatus = value; }
        }
    }
}
