namespace BottomScanCalibrator.Properties
{
    #pragma warning restore 1591

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class JackdawResources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal JackdawResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BottomScanCalibrator.Properties.JackdawResources", typeof(JackdawResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string TrainingFormattingScript
        {
            get
            {
                return ResourceManager.GetString("TrainingFormattingScript", resourceCulture);
            }
        }

        internal static string BarcodeReader
        {
            get
            {
                return ResourceManager.GetString("BarcodeReader", resourceCulture);
            }
        }

        internal static string MockCameraName
        {
            get
            {
                return ResourceManager.GetString("MockCameraName", resourceCulture);
            }
        }

        internal static string ReadStitchingParameters
        {
            get
            {
                return ResourceManager.GetString("ReadStitchingParameters", resourceCulture);
            }
        }

        internal static string ScriptRead
        {
            get
            {
                return ResourceManager.GetString("ScriptRead", resourceCulture);
            }
        }

        internal static string ActiveImageTypeRead
        {
            get
            {
                return ResourceManager.GetString("ActiveImageTypeRead", resourceCulture);
            }
        }

        internal static string FormattingScript
        {
            get
            {
                return ResourceManager.GetString("FormattingScript", resourceCulture);
            }
        }

        internal static string FormatFunction
        {
            get
            {
                return ResourceManager.GetString("FormatFunction", resourceCulture);
            }
        }

        internal static string CommunicationsCommand
        {
            get
            {
                return ResourceManager.GetString("CommunicationsCommand", resourceCulture);
            }
        }

        internal static string CommunicationsEnabled
        {
            get
            {
                return ResourceManager.GetString("CommunicationsEnabled", resourceCulture);
            }
        }

        internal static string InvalidCamera
        {
            get
            {
                return ResourceManager.GetString("InvalidCamera", resourceCulture);
            }
        }

        internal static string EncoderResolutionRead
        {
            get
            {
                return ResourceManager.GetString("EncoderResolutionRead", resourceCulture);
            }
        }

        internal static string CameraIntervalRead
        {
            get
            {
                return ResourceManager.GetString("CameraIntervalRead", resourceCulture);
            }
        }
    }
}
