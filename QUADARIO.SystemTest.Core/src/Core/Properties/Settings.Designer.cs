namespace QUADARIO.SystemTest.Core.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://help.platform.example/Apps/HelpDeployment/#cshid=")]
        public string OnlineHelpEndPoint {
            get {
                return ((string)(this["OnlineHelpEndPoint"]));
            }
            set {
                this["OnlineHelpEndPoint"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SystemTestAbout")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string SystemTestAbout {
            get {
                return ((string)(this["SystemTestAbout"]));
            }
            set {
                this["SystemTestAbout"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("url=https://www.vendor.example/en/policies/privacy-statement")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Privacy {
            get {
                return ((string)(this["Privacy"]));
            }
            set {
                this["Privacy"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("context=instl|")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string OnlineHelpProjectCode {
            get {
                return ((string)(this["OnlineHelpProjectCode"]));
            }
            set {
                this["OnlineHelpProjectCode"] = value;
            }
        }
    }
}
