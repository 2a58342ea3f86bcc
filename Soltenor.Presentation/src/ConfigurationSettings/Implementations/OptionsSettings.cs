/*
 * Presents application options to the UI as IOptionsSettings, drawing on two stores. Backup and
 * TMX name settings are forwarded to the injected ICoreConfigSettings. All other options are read
 * from and written to the presentation's Settings.Default, with SafeSave called after each write.
 * Changes to auto-save are also broadcast on the event bus as AutoSaveChangedMessage so other
 * components can react. MEF supplies the bus and the core settings through the importing
 * constructor, and both are needed before these forwarding or publishing members are used.
 */
using System.ComponentModel.Composition;
using System.Windows.Media;
using Soltenor.Core.CoreConfigSettings.Interfaces;
using Soltenor.Core.Messages.Options;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Utilities.Extensions;
using Settings = Soltenor.Presentation.Properties.Settings;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof (IOptionsSettings))]
    internal class OptionsSettings : IOptionsSettings
    {
        /// <summary>
        /// Forwarded to the core settings object. This class calls no SafeSave for this property or
        /// for the next two.
        /// </summary>
        public bool IsBackupEnabled
        {
            get { return _coreConfigSettings.IsBackupEnabled; }
            set { _coreConfigSettings.IsBackupEnabled = value; }
        }

        public int BackupCopiesCount
        {
            get { return _coreConfigSettings.BackupCopiesCount; }
            set { _coreConfigSettings.BackupCopiesCount = value; }
        }

        public string TmxEditingName
        {
            get { return _coreConfigSettings.TmxEditingName; }
            set { _coreConfigSettings.TmxEditingName = value; }
        }

        public bool AutoSaveEnabled
        {
            get { return Settings.Default.AutoSaveEnabled; }
            set
            {
                Settings.Default.AutoSaveEnabled = value;
                Settings.Default.SafeSave();
                // Publishing happens after SafeSave, so a subscriber that reads settings in
                // response already sees the stored value.
                _eventBus.Publish(new AutoSaveChangedMessage {AutoSaveEnabled = value});
            }
        }

        public int AutoSaveTimeInterval
        {
            get { return Settings.Default.AutoSaveTimeInterval; }
            set
            {
                Settings.Default.AutoSaveTimeInterval = value;
                Settings.Default.SafeSave();
                // The message carries only the enabled flag, read back through AutoSaveEnabled. A
                // subscriber learns the new interval only by reading it from settings, which were
                // saved just before.
                _eventBus.Publish(new AutoSaveChangedMessage {AutoSaveEnabled = AutoSaveEnabled});
            }
        }

        public string UiLanguage
        {
            get { return Settings.Default.UiLanguage; }
            set
            {
                Settings.Default.UiLanguage = value;
                Settings.Default.SafeSave();
            }
        }

        public uint HiddenSymbolsColorCode
        {
            get { return Settings.Default.HiddenSymbolsColorCode; }
            set
            {
                Settings.Default.HiddenSymbolsColorCode = value;
                Settings.Default.SafeSave();
            }
        }

        public Color HiddenSymbolsColor
        {
            get
            {
                // The code is packed as 0xRRGGBB, and anything above bit 23 is ignored. For
                // example, 0xFF8000 yields r = 0xFF0000 >> 16 = 255, g = 0x8000 >> 8 = 128 and b =
                // 0. FromRgb always gives a fully opaque colour.
                var r = (byte) ((HiddenSymbolsColorCode & 0xFF0000) >> 0x10);
                var g = (byte) ((HiddenSymbolsColorCode & 0xFF00) >> 0x8);
                var b = (byte) (HiddenSymbolsColorCode & 0xFF);
                return Color.FromRgb(r, g, b);
            }
        }

        public string ReportTheme
        {
            get { return Settings.Default.ReportTheme; }
            set
            {
                Settings.Default.ReportTheme = value;
                Settings.Default.SafeSave();
            }
        }

        public bool OpenReportAfterExport
        {
            get { return Settings.Default.OpenReportAfterExport; }
            set
            {
                Settings.Default.OpenReportAfterExport = value;
                Settings.Default.SafeSave();
            }
        }

        public bool AlwaysShowMappingDialog
        {
            get { return Settings.Default.AlwaysShowMappingDialog; }
            set
            {
                Settings.Default.AlwaysShowMappingDialog = value;
                Settings.Default.SafeSave();
            }
        }

        public bool UseSoftwareRendering
        {
            get { return Settings.Default.UseSoftwareRendering; }
            set
            {
                Settings.Default.UseSoftwareRendering = value;
                Settings.Default.SafeSave();
            }
        }

        public string MeasurementSourceLanguageCode
        {
            get { return Settings.Default.MeasurementSourceLanguage; }
            set
            {
                // An unchanged value returns early, which skips both the write and the disk save.
                if (Settings.Default.MeasurementSourceLanguage == value) return;
                Settings.Default.MeasurementSourceLanguage = value;
                Settings.Default.SafeSave();
            }
        }

        public string MeasurementTargetLanguageCode
        {
            get { return Settings.Default.MeasurementTargetLanguage; }
            set
            {
                // Same early return as the source language, so assigning the current value
                // triggers no save.
                if (Settings.Default.MeasurementTargetLanguage == value) return;
                Settings.Default.MeasurementTargetLanguage = value;
                Settings.Default.SafeSave();
            }
        }

        /// <summary>
        /// Marks this as the constructor MEF uses, resolving the event bus and core settings from
        /// the composition container.
        /// </summary>
        [ImportingConstructor]
        public OptionsSettings(IEventBus eventBus, ICoreConfigSettings coreConfigSettings)
        {
            _eventBus = eventBus;
            _coreConfigSettings = coreConfigSettings;
        }

        /// <summary>
        /// Set once in the constructor. Only the auto-save setters use the bus, and only the three
        /// forwarded properties use the core settings.
        /// </summary>
        private readonly IEventBus _eventBus;
        private readonly ICoreConfigSettings _coreConfigSettings;
    }
}
