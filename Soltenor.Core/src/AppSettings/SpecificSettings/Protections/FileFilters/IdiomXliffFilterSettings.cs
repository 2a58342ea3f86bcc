/*
 * Holds three boolean options for one file filter as data-contract members, each an
 * AppSetting<bool> that its getter creates when the field is null.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class IdiomXliffFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreMatch100;
        /// <summary>
        /// No Name is given, so the property name is the serialized key; renaming it stops stored
        /// values from loading into it.
        /// </summary>
        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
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

        private AppSetting<bool> _ignoreIce;
        [DataMember]
        public AppSetting<bool> IgnoreIce
        {
            get => _ignoreIce ??= new AppSetting<bool>();
            set => _ignoreIce = value;
        }
    }
}
