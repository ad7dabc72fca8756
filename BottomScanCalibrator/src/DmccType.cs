/*
 * Three values, Action, Get and Set, numbered 0 to 2 by declaration order.
 */
namespace BottomScanCalibrator
{
    public enum DmccType
    {
        Action, Get, Set
    }
}
