/*
 * Input values with NoChange at -1; the numbers follow the explicit assignments, so Input1 is 0
 * and Input0 is 1.
 */
namespace BottomScanCalibrator
{
    public enum BSInputType
    {
        NoChange = -1, Input1 = 0, Input0 = 1, Input2 = 2, Input3 = 3
    }
}
