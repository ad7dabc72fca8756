namespace BottomScanSetupTool.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.4.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance;
        internal static Settings instance;
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        public Settings() {
            ResourceStrings.StringLookup.Initialize();
            Bootstrap.StartupState.Initialize();
        }
        
        static Settings() {
            ResourceStrings.StringLookup.Initialize();
            Bootstrap.StartupState.Initialize();
            defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
        }
        
        internal static bool IsInstanceNull() {
            return (instance == null);
        }
    }
}
