/*
 * Holds the omission check options: four detection flags, one numeric threshold and three Ignore
 * flags. Each setting is built on first access, so the object can be used straight after
 * construction or deserialization.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class OmissionSettings : BaseSettings
    {
        private AppSetting<bool> _emptySegments;
        private AppSetting<bool> _differentAmountOfSentencesInSourceAndTarget;
        private AppSetting<bool> _partiallyTranslatedSegments;
        private AppSetting<int> _partiallyTranslatedSegmentsMinimumWords;
        private AppSetting<bool> _ignorePartiallyTranslatedSegmentWithDigits;
        private AppSetting<bool> _targetIdenticalToSource;
        private AppSetting<bool> _ignoreSingleLatinLetter;
        private AppSetting<bool> _ignoreNumbersAndMathSigns;


        /// <summary>
        /// Only EmptySegments, PartiallyTranslatedSegments,
        /// DifferentAmountOfSentencesInSourceAndTarget and TargetIdenticalToSource count here. The
        /// threshold and the three Ignore flags change nothing, so turning on only
        /// IgnoreSingleLatinLetter leaves the group inactive.
        /// </summary>
        public override bool IsActivated => EmptySegments.Value || PartiallyTranslatedSegments.Value || DifferentAmountOfSentencesInSourceAndTarget.Value || TargetIdenticalToSource.Value;


        [DataMember]
        public AppSetting<bool> EmptySegments { get => _emptySegments ?? (_emptySegments = new AppSetting<bool>()); set => _emptySegments = value; }


        [DataMember]
        public AppSetting<bool> DifferentAmountOfSentencesInSourceAndTarget { get => _differentAmountOfSentencesInSourceAndTarget ?? (_differentAmountOfSentencesInSourceAndTarget = new AppSetting<bool>()); set => _differentAmountOfSentencesInSourceAndTarget = value; }


        [DataMember]
        public AppSetting<bool> PartiallyTranslatedSegments { get => _partiallyTranslatedSegments ?? (_partiallyTranslatedSegments = new AppSetting<bool>()); set => _partiallyTranslatedSegments = value; }


        /// <summary>
        /// Unlike the flags, this setting is constructed with an explicit 3. This class does no
        /// range check, so zero or negative values pass through unchanged.
        /// </summary>
        [DataMember]
        public AppSetting<int> PartiallyTranslatedSegmentsMinimumWords { get => _partiallyTranslatedSegmentsMinimumWords ?? (_partiallyTranslatedSegmentsMinimumWords = new AppSetting<int>(3)); set => _partiallyTranslatedSegmentsMinimumWords = value; }


        /// <summary>
        /// This flag and the two Ignore flags below are stored with no link to the detection flags.
        /// Turning any of them on does not activate a check by itself.
        /// </summary>
        [DataMember]
        public AppSetting<bool> IgnorePartiallyTranslatedSegmentWithDigits { get => _ignorePartiallyTranslatedSegmentWithDigits ?? (_ignorePartiallyTranslatedSegmentWithDigits = new AppSetting<bool>()); set => _ignorePartiallyTranslatedSegmentWithDigits = value; }


        [DataMember]
        public AppSetting<bool> TargetIdenticalToSource { get => _targetIdenticalToSource ?? (_targetIdenticalToSource = new AppSetting<bool>()); set => _targetIdenticalToSource = value; }


        [DataMember]
        public AppSetting<bool> IgnoreSingleLatinLetter { get => _ignoreSingleLatinLetter ?? (_ignoreSingleLatinLetter = new AppSetting<bool>()); set => _ignoreSingleLatinLetter = value; }


        [DataMember]
        public AppSetting<bool> IgnoreNumbersAndMathSigns { get => _ignoreNumbersAndMathSigns ?? (_ignoreNumbersAndMathSigns = new AppSetting<bool>()); set => _ignoreNumbersAndMathSigns = value; }
    }
}
