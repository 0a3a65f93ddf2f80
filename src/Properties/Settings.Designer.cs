namespace PelsaNo.ComicBookArchiveReader.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowOverviewAfterOpen {
            get {
                return ((bool)(this["ShowOverviewAfterOpen"]));
            }
            set {
                this["ShowOverviewAfterOpen"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150")]
        public int OverviewItemWidth {
            get {
                return ((int)(this["OverviewItemWidth"]));
            }
            set {
                this["OverviewItemWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int SlideshowTimePerSlideMilliSeconds {
            get {
                return ((int)(this["SlideshowTimePerSlideMilliSeconds"]));
            }
            set {
                this["SlideshowTimePerSlideMilliSeconds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Ask")]
        public string CreateArchiveMode {
            get {
                return ((string)(this["CreateArchiveMode"]));
            }
            set {
                this["CreateArchiveMode"] = value;
            }
        }
    }
}
