/*
 * Holds two boolean options for one file filter, each a data-contract AppSetting<bool> that its
 * getter creates lazily.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class TtxFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignorePretranslated;
        [DataMember]
        public AppSetting<bool> IgnorePretranslated
        {
            // Each getter caches what it creates, so two reads return the same instance rather
            // than separate ones.
            get => _ignorePretranslated ??= new AppSetting<bool>();
            set => _ignorePretranslated = value;
        }

        private AppSetting<bool> _ignoreMatch100;
        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
            get => _ignoreMatch100 ??= new AppSetting<bool>();
            set => _ignoreMatch100 = value;
        }
    }
}
