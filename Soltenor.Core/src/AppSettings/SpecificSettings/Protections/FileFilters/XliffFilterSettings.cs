/*
 * Holds six boolean options for one file filter, each stored as a data-contract AppSetting<bool>
 * and created by its getter when the backing field is null.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class XliffFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreExactMatch;
        /// <summary>
        /// The serializer calls this getter when saving, so an untouched option is written as a
        /// fresh instance rather than omitted.
        /// </summary>
        [DataMember]
        public AppSetting<bool> IgnoreExactMatch
        {
            get => _ignoreExactMatch ??= new AppSetting<bool>();
            // Each property creates its own instance, so flags left unset do not share one
            // AppSetting<bool> and changing one leaves the others alone.
            set => _ignoreExactMatch = value;
        }

        private AppSetting<bool> _ignoreIdMatch;
        [DataMember]
        public AppSetting<bool> IgnoreIdMatch
        {
            get => _ignoreIdMatch ??= new AppSetting<bool>();
            set => _ignoreIdMatch = value;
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
            get => _ignoreFinal ??= new AppSetting<bool>();
            set => _ignoreFinal = value;
        }

        private AppSetting<bool> _ignoreLocked;
        [DataMember]
        public AppSetting<bool> IgnoreLocked
        {
            get => _ignoreLocked ??= new AppSetting<bool>();
            set => _ignoreLocked = value;
        }

        private AppSetting<bool> _ignoreConfirmed;
        [DataMember]
        public AppSetting<bool> IgnoreConfirmed
        {
            get => _ignoreConfirmed ??= new AppSetting<bool>();
            // Setting null is accepted; a later read replaces it with a new instance instead of
            // returning null.
            set => _ignoreConfirmed = value;
        }
    }
}
