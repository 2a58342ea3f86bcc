/*
 * Serializable option set shared by the source and target inconsistency sub-settings: seven
 * boolean options and one string option. Each member lives in a field that stays null until first
 * read or set. The getter then stores a default-constructed AppSetting, so readers never receive
 * null even when stored data lacks that member.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Inconsistencies
{
    [DataContract]
    public class InconsistencySubSettings : BaseCompositeSettings
    {
        /// <summary>
        /// All backing fields start null; only the matching getter or setter fills them.
        /// </summary>
        private AppSetting<bool> _allSpacesAreEqual;
        private AppSetting<bool> _ignoreCase;
        private AppSetting<bool> _withoutTags;
        private AppSetting<bool> _ignoreProtected;
        private AppSetting<bool> _ignoreNumbers;
        private AppSetting<bool> _ignorePluralize;
        private AppSetting<bool> _checkOnlyWords;
        private AppSetting<string> _ignoreSpecialSigns;

        [DataMember]
        public AppSetting<bool> AllSpacesAreEqual
        {
            // Lazy creation keeps one instance per member, so a value changed through the returned
            // setting persists.
            get { return _allSpacesAreEqual ?? (_allSpacesAreEqual = new AppSetting<bool>()); }
            set { _allSpacesAreEqual = value; }
        }

        [DataMember]
        public AppSetting<bool> IgnoreCase
        {
            get { return _ignoreCase ?? (_ignoreCase = new AppSetting<bool>()); }
            set { _ignoreCase = value; }
        }

        [DataMember]
        public AppSetting<bool> WithoutTags
        {
            get { return _withoutTags ?? (_withoutTags = new AppSetting<bool>()); }
            set { _withoutTags = value; }
        }

        [DataMember]
        public AppSetting<bool> IgnoreProtected
        {
            // Assigning null through a setter is undone on the next read, which creates a new
            // default setting.
            get { return _ignoreProtected ?? (_ignoreProtected = new AppSetting<bool>()); }
            set { _ignoreProtected = value; }
        }

        [DataMember]
        public AppSetting<bool> IgnoreNumbers
        {
            get { return _ignoreNumbers ?? (_ignoreNumbers = new AppSetting<bool>()); }
            set { _ignoreNumbers = value; }
        }

        [DataMember]
        public AppSetting<bool> IgnorePluralize
        {
            get { return _ignorePluralize ?? (_ignorePluralize = new AppSetting<bool>()); }
            set { _ignorePluralize = value; }
        }

        [DataMember]
        public AppSetting<bool> CheckOnlyWords
        {
            get { return _checkOnlyWords ?? (_checkOnlyWords = new AppSetting<bool>()); }
            set { _checkOnlyWords = value; }
        }

        [DataMember]
        public AppSetting<string> IgnoreSpecialSigns
        {
            // The only non-boolean option, a string, built with the parameterless constructor and
            // no explicit text.
            get { return _ignoreSpecialSigns ?? (_ignoreSpecialSigns = new AppSetting<string>()); }
            set { _ignoreSpecialSigns = value; }
        }
    }
}
