/*
 * Groups the custom checks: a master enable flag and an observable collection of entries, both
 * created on first read so they exist after deserialization. The group counts as activated exactly
 * when the enable flag is set, whatever the collection holds.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Custom
{
    [DataContract]
    public class CustomSettings : BaseSettings
    {
        private AppSetting<bool> _isCustomCheckEnabled;
        private AppSetting<ObservableCollection<CustomCheckEntry>> _entries;

        public override bool IsActivated => IsCustomCheckEnabled.Value;


        [DataMember]
        public AppSetting<bool> IsCustomCheckEnabled { get => _isCustomCheckEnabled ?? (_isCustomCheckEnabled = new AppSetting<bool>()); set => _isCustomCheckEnabled = value; }


        /// <summary>
        /// Defaults to an empty ObservableCollection, so entries added later raise
        /// collection-change notifications.
        /// </summary>
        [DataMember]
        public AppSetting<ObservableCollection<CustomCheckEntry>> Entries { get => _entries ?? (_entries = new AppSetting<ObservableCollection<CustomCheckEntry>>(new ObservableCollection<CustomCheckEntry>())); set => _entries = value; }
    }
}
