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
            InitializeComponents();
            InitializeSettingsTypes();
        }
        
        static Settings() {
            InitializeComponents();
            InitializeSettingsTypes();
            defaultInstance = ((Settings)(SynchronizeSettings(new Settings())));
        }
        
        internal static void InitializeComponents() {
            ResourceStrings.StringLookup.Initialize();
        }
        
        internal static void InitializeSettingsTypes() {
            Bootstrap.StartupState.Initialize();
        }
        
        internal static bool IsInstanceNull() {
            return (instance == null);
        }
        
        internal static Settings GetInstance() {
            return instance;
        }
        
        internal static object SynchronizeSettings(object a) {
            return global::System.Configuration.SettingsBase.Synchronized(((global::System.Configuration.SettingsBase)(a)));
        }
    }
}
