/*
 * Declares the conveyor roll algorithm choices, Checkerboard or Manual, and a Fine or Coarse
 * search mode.
 */
namespace BottomScanCalibrator
{
    public enum BSConveyorRollAlgorithmConstants
    {
        Checkerboard = 0,
        Manual = 1,
    }
    public enum BSConveyorRollAlgorithmSearchModeConstants
    {
        Fine, Coarse
    }
}
