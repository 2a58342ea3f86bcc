/*
 * Serialisable settings for user-defined ignore rules and entries, with the mode that decides what
 * happens to a matched error. Each member is built on first read: empty collections, a false
 * switch, and IgnoreMode at the enum's first value, RemoveFromReport.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Enums;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.SpecificSettings.CustomIgnores
{
    /// <summary>
    /// Custom ignore rules and their entries; only the master switch activates the group.
    /// </summary>
    [DataContract]
    public class CustomIgnoreSettings : BaseSettings
    {
        private AppSetting<bool> _isCustomIgnoreEnabled;
        private AppSetting<ObservableCollection<CustomIgnoreRule>> _ignoreRules;
        private AppSetting<ObservableCollection<CustomIgnoreEntry>> _ignoreEntries;
        private AppSetting<CustomIgnoreMode> _ignoreMode;

        /// <summary>
        /// Filled rule or entry lists do not activate the group on their own; with the switch off
        /// the group is inactive however many rules exist.
        /// </summary>
        public override bool IsActivated => IsCustomIgnoreEnabled.Value;

        [DataMember]
        public AppSetting<bool> IsCustomIgnoreEnabled { get => _isCustomIgnoreEnabled ?? (_isCustomIgnoreEnabled = new AppSetting<bool>()); set => _isCustomIgnoreEnabled = value; }

        /// <summary>
        /// Rules and entries sit in ObservableCollections inside an AppSetting, so adding an item
        /// raises the collection's own event, not AppSetting's PropertyChanged.
        /// </summary>
        [DataMember]
        public AppSetting<ObservableCollection<CustomIgnoreRule>> IgnoreRules { get => _ignoreRules ?? (_ignoreRules = new AppSetting<ObservableCollection<CustomIgnoreRule>>(new ObservableCollection<CustomIgnoreRule>())); set => _ignoreRules = value; }

        [DataMember]
        public AppSetting<ObservableCollection<CustomIgnoreEntry>> IgnoreEntries { get => _ignoreEntries ?? (_ignoreEntries = new AppSetting<ObservableCollection<CustomIgnoreEntry>>(new ObservableCollection<CustomIgnoreEntry>())); set => _ignoreEntries = value; }

        [DataMember]
        public AppSetting<CustomIgnoreMode> IgnoreMode { get => _ignoreMode ?? (_ignoreMode = new AppSetting<CustomIgnoreMode>()); set => _ignoreMode = value; }
    }
}
