// The user settings of the presentation part (what Visual Studio's settings designer writes as Settings.Designer.cs).
namespace Soltenor.Presentation.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by ApplicationSettingsBase.Synchronized so that reads and
        /// writes from several threads go through a lock.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller gets that same instance, so a value set anywhere is seen everywhere;
        /// changes reach disk only when Save is called on it.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Each property reads and writes the base indexer under its own name. A user-scoped
        /// setting starts from the default in its attribute, converted from the string to the
        /// property type, until a stored value replaces it. Here the default is true.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AlwaysShowMappingDialog
        {
            get { return ((bool)(this["AlwaysShowMappingDialog"])); }
            set { this["AlwaysShowMappingDialog"] = value; }
        }

        /// <summary>
        /// AutoSaveEnabled defaults to false and AutoSaveTimeInterval to 5; the two are stored
        /// separately, so the interval keeps its value while auto-save is off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoSaveEnabled
        {
            get { return ((bool)(this["AutoSaveEnabled"])); }
            set { this["AutoSaveEnabled"] = value; }
        }

        /// <summary>
        /// Five is the default interval; the value is stored as an int, and this class applies no
        /// range to it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int AutoSaveTimeInterval
        {
            get { return ((int)(this["AutoSaveTimeInterval"])); }
            set { this["AutoSaveTimeInterval"] = value; }
        }

        /// <summary>
        /// The string is stored as is; any structure in it is up to the code that reads it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DialogDirectories
        {
            get { return ((string)(this["DialogDirectories"])); }
            set { this["DialogDirectories"] = value; }
        }

        /// <summary>
        /// Height, Width, Left and Top default to 768, 1024, 0 and 0, and WindowState to Normal;
        /// each is stored on its own, so a reader gets the last saved value of each.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public int Height
        {
            get { return ((int)(this["Height"])); }
            set { this["Height"] = value; }
        }

        /// <summary>
        /// The colour is held as an unsigned integer parsed from the decimal default string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("11119017")]
        public uint HiddenSymbolsColorCode
        {
            get { return ((uint)(this["HiddenSymbolsColorCode"])); }
            set { this["HiddenSymbolsColorCode"] = value; }
        }

        /// <summary>
        /// InstalledVersion and LastSkipVersion are plain strings, both defaulting to the same
        /// text; any comparison between them is done by their readers.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0")]
        public string InstalledVersion
        {
            get { return ((string)(this["InstalledVersion"])); }
            set { this["InstalledVersion"] = value; }
        }

        /// <summary>
        /// True until something sets it false and saves, after which the stored value wins over the
        /// default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsFirstLaunch
        {
            get { return ((bool)(this["IsFirstLaunch"])); }
            set { this["IsFirstLaunch"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0")]
        public string LastSkipVersion
        {
            get { return ((string)(this["LastSkipVersion"])); }
            set { this["LastSkipVersion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Left
        {
            get { return ((int)(this["Left"])); }
            set { this["Left"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MeasurementSourceLanguage
        {
            get { return ((string)(this["MeasurementSourceLanguage"])); }
            set { this["MeasurementSourceLanguage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MeasurementTargetLanguage
        {
            get { return ((string)(this["MeasurementTargetLanguage"])); }
            set { this["MeasurementTargetLanguage"] = value; }
        }

        /// <summary>
        /// Parsed from the attribute string into a DateTime when no stored value exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime NextNotificationTime
        {
            get { return ((global::System.DateTime)(this["NextNotificationTime"])); }
            set { this["NextNotificationTime"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool OpenReportAfterExport
        {
            get { return ((bool)(this["OpenReportAfterExport"])); }
            set { this["OpenReportAfterExport"] = value; }
        }

        /// <summary>
        /// RepHeight, RepWidth, RepLeft and RepTop form a second set of size and position values,
        /// with defaults of 700, 1000, 0 and 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("700")]
        public int RepHeight
        {
            get { return ((int)(this["RepHeight"])); }
            set { this["RepHeight"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RepLeft
        {
            get { return ((int)(this["RepLeft"])); }
            set { this["RepLeft"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RepTop
        {
            get { return ((int)(this["RepTop"])); }
            set { this["RepTop"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int RepWidth
        {
            get { return ((int)(this["RepWidth"])); }
            set { this["RepWidth"] = value; }
        }

        /// <summary>
        /// The theme is stored by name, as a plain string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Version 3.x")]
        public string ReportTheme
        {
            get { return ((string)(this["ReportTheme"])); }
            set { this["ReportTheme"] = value; }
        }

        /// <summary>
        /// False by default; it is stored apart from SkipUpdateNotificationCount, so each is set
        /// and read independently.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SkipNotificationAboutNextVersion
        {
            get { return ((bool)(this["SkipNotificationAboutNextVersion"])); }
            set { this["SkipNotificationAboutNextVersion"] = value; }
        }

        /// <summary>
        /// A counter starting at 0; incrementing it and saving keeps the count across runs.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SkipUpdateNotificationCount
        {
            get { return ((int)(this["SkipUpdateNotificationCount"])); }
            set { this["SkipUpdateNotificationCount"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Top
        {
            get { return ((int)(this["Top"])); }
            set { this["Top"] = value; }
        }

        /// <summary>
        /// Defaults to the code "en"; any other value is stored as given, with no check here that
        /// it names a known language.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string UiLanguage
        {
            get { return ((string)(this["UiLanguage"])); }
            set { this["UiLanguage"] = value; }
        }

        /// <summary>
        /// Off by default; because it is user scoped, each user's choice is kept separately.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseSoftwareRendering
        {
            get { return ((bool)(this["UseSoftwareRendering"])); }
            set { this["UseSoftwareRendering"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public int Width
        {
            get { return ((int)(this["Width"])); }
            set { this["Width"] = value; }
        }

        /// <summary>
        /// Stored as the WPF WindowState enum, converted from the text "Normal" by default; a
        /// stored value must name one of its members to be read back.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.WindowState WindowState
        {
            get { return ((global::System.Windows.WindowState)(this["WindowState"])); }
            set { this["WindowState"] = value; }
        }
    }
}
