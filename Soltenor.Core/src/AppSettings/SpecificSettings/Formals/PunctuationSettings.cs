/*
 * Holds the punctuation and spacing check options in the same lazily created,
 * data-contract-serialized AppSetting pattern. IsActivated reports whether any of seven main flags
 * is on. The other six wrappers are refinement options that never make the group active on their
 * own: IgnoreSourceMultipleSpacing, IgnoreQuotesAndBraces, AsInSourceMultiplePunctuation,
 * AsInSource, IgnoreInequalitySigns and IgnoreIfSourceUnmatchedBrackets.
 */
#region using

using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

#endregion

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class PunctuationSettings : BaseSettings
    {
        /// <summary>
        /// Each field remains null until its property getter or setter runs. Deserialization fills
        /// them through the [DataMember] properties, not the fields directly.
        /// </summary>
        private AppSetting<bool> _multipleSpacing;
        private AppSetting<bool> _ignoreSourceMultipleSpacing;
        private AppSetting<bool> _endSegment;
        private AppSetting<bool> _ignoreQuotesAndBraces;
        private AppSetting<bool> _doublePunctuation;
        private AppSetting<bool> _asInSourceMultiplePunctuation;
        private AppSetting<bool> _spacingAround;
        private AppSetting<bool> _signSpacing;
        private AppSetting<bool> _leadingAndTrailingSpaces;
        private AppSetting<bool> _asInSourceSpacing;
        private AppSetting<bool> _isBracketsMatch;
        private AppSetting<bool> _ignoreInequalitySigns;
        private AppSetting<bool> _ignoreIfSourceUnmatchedBrackets;

        #region Overriden implementations

        /// <summary>
        /// ORs seven flags, each through its lazy getter, so calling this creates any missing
        /// wrappers. If only, say, IgnoreQuotesAndBraces is true, the result is still false.
        /// </summary>
        public override bool IsActivated => MultipleSpacing.Value || EndSegment.Value || DoublePunctuation.Value ||
                                            SpacingAround.Value || SignSpacing.Value ||
                                            LeadingAndTrailingSpaces.Value || IsBracketsMatch.Value;

        #endregion Overriden implementations

        [DataMember]
        public AppSetting<bool> MultipleSpacing
        {
            // Creates and caches a parameterless wrapper on first read. A null assigned later is
            // replaced by a new default on the next read.
            get => _multipleSpacing ?? (_multipleSpacing = new AppSetting<bool>());
            set => _multipleSpacing = value;
        }

        [DataMember]
        public AppSetting<bool> IgnoreSourceMultipleSpacing
        {
            // Not checked by IsActivated, even though it sits next to MultipleSpacing.
            get => _ignoreSourceMultipleSpacing ?? (_ignoreSourceMultipleSpacing = new AppSetting<bool>());
            set => _ignoreSourceMultipleSpacing = value;
        }

        [DataMember]
        public AppSetting<bool> EndSegment
        {
            get => _endSegment ?? (_endSegment = new AppSetting<bool>());
            set => _endSegment = value;
        }

        [DataMember]
        public AppSetting<bool> IgnoreQuotesAndBraces
        {
            // Refinement switch, excluded from IsActivated.
            get => _ignoreQuotesAndBraces ?? (_ignoreQuotesAndBraces = new AppSetting<bool>());
            set => _ignoreQuotesAndBraces = value;
        }

        [DataMember]
        public AppSetting<bool> DoublePunctuation
        {
            get => _doublePunctuation ?? (_doublePunctuation = new AppSetting<bool>());
            set => _doublePunctuation = value;
        }

        [DataMember]
        public AppSetting<bool> AsInSourceMultiplePunctuation
        {
            // Refinement switch, excluded from IsActivated.
            get => _asInSourceMultiplePunctuation ?? (_asInSourceMultiplePunctuation = new AppSetting<bool>());
            set => _asInSourceMultiplePunctuation = value;
        }

        [DataMember]
        public AppSetting<bool> SpacingAround
        {
            get => _spacingAround ?? (_spacingAround = new AppSetting<bool>());
            set => _spacingAround = value;
        }

        [DataMember]
        public AppSetting<bool> SignSpacing
        {
            get => _signSpacing ?? (_signSpacing = new AppSetting<bool>());
            set => _signSpacing = value;
        }

        [DataMember]
        public AppSetting<bool> LeadingAndTrailingSpaces
        {
            get => _leadingAndTrailingSpaces ?? (_leadingAndTrailingSpaces = new AppSetting<bool>());
            set => _leadingAndTrailingSpaces = value;
        }

        [DataMember]
        public AppSetting<bool> AsInSource
        {
            // Backed by _asInSourceSpacing, but serialized under the property name AsInSource.
            // Renaming either the field or the property has different effects on stored data.
            get => _asInSourceSpacing ?? (_asInSourceSpacing = new AppSetting<bool>());
            set => _asInSourceSpacing = value;
        }

        [DataMember]
        public AppSetting<bool> IsBracketsMatch
        {
            // The last of the seven flags that IsActivated reads.
            get => _isBracketsMatch ?? (_isBracketsMatch = new AppSetting<bool>());
            set => _isBracketsMatch = value;
        }

        [DataMember]
        public AppSetting<bool> IgnoreInequalitySigns
        {
            get => _ignoreInequalitySigns ?? (_ignoreInequalitySigns = new AppSetting<bool>());
            set => _ignoreInequalitySigns = value;
        }

        [DataMember]
        public AppSetting<bool> IgnoreIfSourceUnmatchedBrackets
        {
            // Last refinement switch. It is serialized like the rest but ignored by IsActivated.
            get => _ignoreIfSourceUnmatchedBrackets ?? (_ignoreIfSourceUnmatchedBrackets = new AppSetting<bool>());
            set => _ignoreIfSourceUnmatchedBrackets = value;
        }
    }
}
