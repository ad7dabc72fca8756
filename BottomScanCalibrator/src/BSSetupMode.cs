/*
 * Setup mode choice between NewSystem, which is 0 and the default, and CloneSystem.
 */
namespace BottomScanCalibrator
{
    public enum BSSetupMode
    {
        NewSystem, CloneSystem
    }
}
