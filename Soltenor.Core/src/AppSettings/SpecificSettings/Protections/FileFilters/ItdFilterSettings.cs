/*
 * Holds two boolean settings that are serialized through DataContract. Each property builds an
 * empty AppSetting<bool> the first time it is read if nothing was set or deserialized.
 */
using Soltenor.Core.AppSettings.Implementations;
using System.Runtime.Serialization;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class ItdFilterSettings : BaseSettings
    {
        AppSetting<bool> _ignoreLocked;
        [DataMember]
        public AppSetting<bool> IgnoreLocked
        {
            // Because of ??=, a field that was never set or was set to null comes back as a new
            // default instance, so this getter never returns null.
            get { return _ignoreLocked ??= new AppSetting<bool>(); }
            set { _ignoreLocked = value; }
        }

        AppSetting<bool> _ignoreMatch100;
        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
            get { return _ignoreMatch100 ??= new AppSetting<bool>(); }
            set { _ignoreMatch100 = value; }
        }
    }
}
