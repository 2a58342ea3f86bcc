/*
 * Holds five boolean options for one file filter; each property lazily creates its
 * AppSetting<bool>, so objects built by the data-contract serializer, which skips constructors,
 * still return a value for members missing from stored data.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Protections.FileFilters
{
    [DataContract]
    public class MemoqXliffFilterSettings : BaseSettings
    {
        private AppSetting<bool> _ignoreMatch100;
        [DataMember]
        public AppSetting<bool> IgnoreMatch100
        {
            get => _ignoreMatch100 ??= new AppSetting<bool>();
            set => _ignoreMatch100 = value;
        }

        /// <summary>
        /// The fields have no initializers; the null check in each getter is the only place an
        /// instance gets created.
        /// </summary>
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

        private AppSetting<bool> _ignoreConfirmed;
        [DataMember]
        public AppSetting<bool> IgnoreConfirmed
        {
            get => _ignoreConfirmed ??= new AppSetting<bool>();
            set => _ignoreConfirmed = value;
        }

        private AppSetting<bool> _ignoreProofRead;
        [DataMember]
        public AppSetting<bool> IgnoreProofRead
        {
            get => _ignoreProofRead ??= new AppSetting<bool>();
            // A null set here is not kept for readers: the next get swaps in a new
            // AppSetting<bool>.
            set => _ignoreProofRead = value;
        }
    }
}
