/*
 * Serializable filter settings holding one boolean switch, created lazily on first read so callers
 * never receive null after loading stored data.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class TxmlFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreMatch100;

        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
            get { return _ignoreMatch100 ?? (_ignoreMatch100 = new AppSetting<bool>()); }
            set { _ignoreMatch100 = value; }
        }
    }
}
