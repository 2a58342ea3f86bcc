/*
 * Holds five boolean options for one file filter, each a serialized AppSetting<bool> that its
 * getter creates on first read.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class SdlXliffFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreMatch100;
        /// <summary>
        /// Serialized under the property name because DataMember gives no Name; renaming the
        /// property changes the stored key and loses saved values for it.
        /// </summary>
        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
            // Reading with a null field, for example right after loading data that lacks this
            // member, creates and keeps a new instance, so repeated reads return the same object.
            get => _ignoreMatch100 ??= new AppSetting<bool>();
            set => _ignoreMatch100 = value;
        }

        private AppSetting<bool> _ignoreLocked;
        [DataMember]
        public AppSetting<bool> IgnoreLocked
        {
            get => _ignoreLocked ??= new AppSetting<bool>();
            set => _ignoreLocked = value;
        }

        private AppSetting<bool> _ignoreApprovedTranslation;
        [DataMember]
        public AppSetting<bool> IgnoreApprovedTranslation
        {
            get => _ignoreApprovedTranslation ??= new AppSetting<bool>();
            set => _ignoreApprovedTranslation = value;
        }

        private AppSetting<bool> _ignoreApprovedSignOff;
        [DataMember]
        public AppSetting<bool> IgnoreApprovedSignOff
        {
            get => _ignoreApprovedSignOff ??= new AppSetting<bool>();
            set => _ignoreApprovedSignOff = value;
        }

        private AppSetting<bool> _ignoreContextMatch;
        [DataMember]
        public AppSetting<bool> IgnoreContextMatch
        {
            get => _ignoreContextMatch ??= new AppSetting<bool>();
            set => _ignoreContextMatch = value;
        }
    }
}
