namespace BottomScanSetupTool
{
    /// <summary>
    /// Members take implicit values 0, 1, 2 in declaration order, so reordering or inserting stages
    /// changes any numeric comparison or cast that relies on them.
    /// </summary>
    public enum AppStep
    {
        PreStatic,
        PostStatic,
        PostDynamic,
    }

    public enum DeviceDocumentType
    {
        Real,
        Virtual
    }

    public enum DeviceDocumentMode
    {
        Static,
        Dynamic
    }

    public enum VisionTool
    {
        Perspective,
        Roll,
        Train
    }

    public enum MeasurementSystem
    {
        Metric,
        Imperial
    }

    /// <summary>
    /// Success is 0, so an unassigned StaticSetupStatus field reads as Success.
    /// </summary>
    public enum StaticSetupStatus
    {
        Success,
        DmccError,
        PTPTimeout
    }

    /// <summary>
    /// Each pair differs only by whether the name includes runtime.
    /// </summary>
    public enum TrainingDialogResult
    {
        IgnoreOptimized,                // the user does not want to apply optimized training parameters
        IgnoreOptimizedApplyRuntime,    // the user does not want to apply optimized training parameters
        ApplyOptimizedAndContinueTraining,  // the user wants to apply optimized training parameters
        ApplyOptimizedAndRuntime,         // the user wants to apply optimized training parameters
    }
}
