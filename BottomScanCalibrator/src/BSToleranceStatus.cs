/*
 * Combinable flags for tolerance results, with one bit for each failure kind and Undefined at 0,
 * meaning no bit is set.
 */
using System;
using System.ComponentModel;

namespace BottomScanCalibrator
{
    [Flags()]
    public enum BSToleranceStatus
    {
        Pass = 1 << 0,
        [Description("Pan Angle Failure")]
        FailPan = 1 << 1,
        [Description("Tilt Angle Failure")]
        FailTilt = 1 << 2,
        [Description("Roll Angle Failure")]
        FailRoll = 1 << 3,
        [Description("Resolution Failure")]
        FailResolution = 1 << 4,
        [Description("Field of View Position Failure")]
        FailPositionDown = 1 << 5,
        [Description("Field of View Position Failure")]
        FailPositionUp = 1 << 6,
        FailPosition = FailPositionDown | FailPositionUp,
        Critical = 1 << 7,
        /// <summary>
        /// FailAny leaves out both position bits and Critical, so a position-only failure does not
        /// intersect this mask.
        /// </summary>
        FailAny = FailPan | FailTilt | FailRoll | FailResolution,
        Undefined = 0
    }
}
