/*
 * Holds two boolean options for one file filter as serialized settings; each flag is an
 * AppSetting<bool> that its getter creates on first read, so callers never get null.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class DocFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreMatch100;
        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
            get => _ignoreMatch100 ??= new AppSetting<bool>();
            set => _ignoreMatch100 = value;
        }

        private AppSetting<bool> _ignoreMatch101;
        [DataMember]
        public AppSetting<bool> IgnoreMatch101
        {
            get => _ignoreMatch101 ??= new AppSetting<bool>();
            set => _ignoreMatch101 = value;
        }
    }
}
