/*
 * Holds the on/off switches and numeric options for a group of miscellaneous checks as a
 * serializable settings object derived from BaseSettings. Each option is an AppSetting wrapper
 * behind a property whose getter creates a default wrapper on first read and caches it. Callers
 * therefore never get null, even when a member was missing from the serialized data, since
 * DataContractSerializer runs no constructors or field initializers. IsActivated combines only the
 * main enable flags. Ignore lists, limits, percent/symbol values and percent-type switches do not
 * affect it.
 */
#region using

using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

#endregion

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    /// <summary>
    /// Only [DataMember] members are serialized, and the attribute sits on the properties. The
    /// stored member names are therefore the property names, not the backing field names, and
    /// renaming a property changes the serialized form.
    /// </summary>
    [DataContract]
    public class MiscellaneousSettings : BaseSettings
    {
        /// <summary>
        /// Every backing field stays null until its property is read or assigned, because nothing
        /// initializes them at construction or deserialization. The null-coalescing getters depend
        /// on this.
        /// </summary>
        private AppSetting<bool> _unexpectedCharactersEnabled;
        private AppSetting<string> _unexpectedCharactersIgnoresList;
        private AppSetting<bool> _repeatedWords;
        private AppSetting<bool> _ignoreTagsInRepeatedWords;
        private AppSetting<bool> _mixedLatinCyrillic;
        private AppSetting<bool> _segmentMaxLengthCheck;
        private AppSetting<int> _segmentMaxLengthCheckLimit;
        private AppSetting<bool> _incosistentUrls;
        private AppSetting<bool> _inconsistentLockedContent;
        private AppSetting<bool> _targetSegmentLessThanSource;
        private AppSetting<int> _targetSegmentLessThanSourcePercentValue;
        private AppSetting<int> _targetSegmentLessThanSourceSymbolValue;
        private AppSetting<bool> _targetSegmentLessThanSourcePercentType;
        private AppSetting<bool> _targetSegmentGreaterThanSource;
        private AppSetting<int> _targetSegmentGreaterThanSourcePercentValue;
        private AppSetting<int> _targetSegmentGreaterThanSourceSymbolValue;
        private AppSetting<bool> _targetSegmentGreaterThanSourcePercentType;

        #region Overriden implementations

        /// <summary>
        /// True when at least one of these eight flags is on. Each read goes through its lazy
        /// getter, so this call also creates any wrapper that was still missing. Dependent options
        /// are not consulted: with RepeatedWordsIgnoreTags true and all eight flags off, the result
        /// is false.
        /// </summary>
        public override bool IsActivated => UnexpectedCharactersEnabled.Value || RepeatedWords.Value ||
                                            MixedLatinCyrillic.Value || TargetSegmentLessThanSource.Value ||
                                            IncosistentUrls.Value || InconsistentLockedContent.Value ||
                                            TargetSegmentGreaterThanSource.Value || SegmentMaxLengthCheck.Value;

        #endregion Overriden implementations

        [DataMember]
        public AppSetting<bool> UnexpectedCharactersEnabled
        {
            // The ??= style assignment builds the default once and reuses it afterward. Assigning
            // null through the setter only means the next read creates a fresh default again.
            get => _unexpectedCharactersEnabled ?? (_unexpectedCharactersEnabled = new AppSetting<bool>());
            set => _unexpectedCharactersEnabled = value;
        }

        [DataMember]
        public AppSetting<string> UnexpectedCharactersIgnoresList
        {
            // Unlike the switch wrappers, this one is constructed with string.Empty instead of the
            // parameterless constructor.
            get => _unexpectedCharactersIgnoresList ?? (_unexpectedCharactersIgnoresList =
                       new AppSetting<string>(string.Empty));
            set => _unexpectedCharactersIgnoresList = value;
        }

        #region Mixed Latin&Cyrillic (level 3)

        [DataMember]
        public AppSetting<bool> MixedLatinCyrillic
        {
            get => _mixedLatinCyrillic ?? (_mixedLatinCyrillic = new AppSetting<bool>());
            set => _mixedLatinCyrillic = value;
        }

        #endregion Mixed Latin&Cyrillic (level 3)

        #region Repeated words (level 3)

        [DataMember]
        public AppSetting<bool> RepeatedWords
        {
            get => _repeatedWords ?? (_repeatedWords = new AppSetting<bool>());
            set => _repeatedWords = value;
        }

        [DataMember]
        public AppSetting<bool> RepeatedWordsIgnoreTags
        {
            // Backed by _ignoreTagsInRepeatedWords. Despite the different field name, it is
            // serialized under the property name RepeatedWordsIgnoreTags, and it is not part of
            // IsActivated.
            get => _ignoreTagsInRepeatedWords ?? (_ignoreTagsInRepeatedWords = new AppSetting<bool>());
            set => _ignoreTagsInRepeatedWords = value;
        }

        #endregion Repeated words (level 3)

        [DataMember]
        public AppSetting<bool> SegmentMaxLengthCheck
        {
            get => _segmentMaxLengthCheck ?? (_segmentMaxLengthCheck = new AppSetting<bool>());
            set => _segmentMaxLengthCheck = value;
        }

        [DataMember]
        public AppSetting<int> SegmentMaxLengthCheckLimit
        {
            // When nothing was assigned or deserialized, the wrapper is constructed with 30. This
            // limit does not count toward IsActivated; only SegmentMaxLengthCheck does.
            get => _segmentMaxLengthCheckLimit ?? (_segmentMaxLengthCheckLimit = new AppSetting<int>(30));
            set => _segmentMaxLengthCheckLimit = value;
        }

        #region Target Segment Less than Source (level 3)

        [DataMember]
        public AppSetting<bool> TargetSegmentLessThanSource
        {
            get => _targetSegmentLessThanSource ?? (_targetSegmentLessThanSource = new AppSetting<bool>());
            set => _targetSegmentLessThanSource = value;
        }

        [DataMember]
        public AppSetting<bool> TargetSegmentLessThanSourcePercentType
        {
            // Plain parameterless wrapper like the other switches, but excluded from IsActivated.
            get => _targetSegmentLessThanSourcePercentType ??
                   (_targetSegmentLessThanSourcePercentType = new AppSetting<bool>());
            set => _targetSegmentLessThanSourcePercentType = value;
        }

        [DataMember]
        public AppSetting<int> TargetSegmentLessThanSourcePercentValue
        {
            // Constructed with 20 by default. The greater-than group has its own separate wrapper
            // with the same default, so changing this one leaves the other direction untouched.
            get => _targetSegmentLessThanSourcePercentValue ??
                   (_targetSegmentLessThanSourcePercentValue = new AppSetting<int>(20));
            set => _targetSegmentLessThanSourcePercentValue = value;
        }

        [DataMember]
        public AppSetting<int> TargetSegmentLessThanSourceSymbolValue
        {
            // Constructed with 50 by default, independently of the matching greater-than symbol
            // value.
            get => _targetSegmentLessThanSourceSymbolValue ??
                   (_targetSegmentLessThanSourceSymbolValue = new AppSetting<int>(50));
            set => _targetSegmentLessThanSourceSymbolValue = value;
        }

        #endregion Target Segment Less than Source

        #region Target Segment Greater than Source (level 3)

        [DataMember]
        public AppSetting<bool> TargetSegmentGreaterThanSource
        {
            get => _targetSegmentGreaterThanSource ?? (_targetSegmentGreaterThanSource = new AppSetting<bool>());
            set => _targetSegmentGreaterThanSource = value;
        }

        [DataMember]
        public AppSetting<bool> TargetSegmentGreaterThanSourcePercentType
        {
            // Mirrors the less-than percent-type switch but is a distinct wrapper serialized under
            // its own name.
            get => _targetSegmentGreaterThanSourcePercentType ??
                   (_targetSegmentGreaterThanSourcePercentType = new AppSetting<bool>());
            set => _targetSegmentGreaterThanSourcePercentType = value;
        }

        [DataMember]
        public AppSetting<int> TargetSegmentGreaterThanSourcePercentValue
        {
            // Separate default of 20, created lazily like its less-than counterpart.
            get => _targetSegmentGreaterThanSourcePercentValue ??
                   (_targetSegmentGreaterThanSourcePercentValue = new AppSetting<int>(20));
            set => _targetSegmentGreaterThanSourcePercentValue = value;
        }

        [DataMember]
        public AppSetting<int> TargetSegmentGreaterThanSourceSymbolValue
        {
            // Separate default of 50. Neither this nor the percent value counts toward
            // IsActivated.
            get => _targetSegmentGreaterThanSourceSymbolValue ??
                   (_targetSegmentGreaterThanSourceSymbolValue = new AppSetting<int>(50));
            set => _targetSegmentGreaterThanSourceSymbolValue = value;
        }

        #endregion Target Segment Greater than Source

        [DataMember]
        public AppSetting<bool> IncosistentUrls
        {
            // The property keeps the spelling IncosistentUrls, so that is the name used in
            // serialized data and in IsActivated.
            get => _incosistentUrls ?? (_incosistentUrls = new AppSetting<bool>());
            set => _incosistentUrls = value;
        }

        [DataMember]
        public AppSetting<bool> InconsistentLockedContent
        {
            // The only wrapper in this class constructed with an explicit true rather than the
            // parameterless constructor. It is also one of the eight flags IsActivated reads.
            get => _inconsistentLockedContent ?? (_inconsistentLockedContent = new AppSetting<bool>(true));
            set => _inconsistentLockedContent = value;
        }
    }
}
