/*
 * Holds four boolean options for one file filter; each property owns its own AppSetting<bool>,
 * created on first read when the field is still null, including when deserialization leaves it
 * unset.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class LogoportXliffFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreMatch100;
        /// <summary>
        /// The serializer reads through this getter, so saving always writes an instance even if
        /// nothing was ever assigned.
        /// </summary>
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

        private AppSetting<bool> _ignoreSignedOff;
        [DataMember]
        public AppSetting<bool> IgnoreSignedOff
        {
            get => _ignoreSignedOff ??= new AppSetting<bool>();
            set => _ignoreSignedOff = value;
        }

        private AppSetting<bool> _ignoreFinal;
        [DataMember]
        public AppSetting<bool> IgnoreFinal
        {
            // Assigning null is allowed; the next read replaces it with a new instance.
            get => _ignoreFinal ??= new AppSetting<bool>();
            set => _ignoreFinal = value;
        }
    }
}
