/*
 * Holds three boolean options for one file filter as data-contract members, each backed by an
 * AppSetting<bool> that the getter creates when missing.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class MemSourceXliffFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreMatch100;
        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
            get => _ignoreMatch100 ??= new AppSetting<bool>();
            // The setter keeps the caller's instance itself, not a copy, so later changes made
            // through either reference show up in both.
            set => _ignoreMatch100 = value;
        }

        private AppSetting<bool> _ignoreMatch101;
        [DataMember]
        public AppSetting<bool> IgnoreMatch101
        {
            get => _ignoreMatch101 ??= new AppSetting<bool>();
            set => _ignoreMatch101 = value;
        }

        private AppSetting<bool> _ignoreLocked;
        [DataMember]
        public AppSetting<bool> IgnoreLocked
        {
            get => _ignoreLocked ??= new AppSetting<bool>();
            set => _ignoreLocked = value;
        }
    }
}
