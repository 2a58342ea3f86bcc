/*
 * Serialisable switches and ignore lists for the number checks, each created on first read with
 * false or an empty string as its default. IsActivated ORs six switches: formatting, range, sign,
 * number with text, inconsistent numbers and inconsistent math sign. The remaining flags, such as
 * strict sign matching, zero handling and the skips in braces, never activate the group by
 * themselves, so setting only them leaves the numbers part inactive.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    /// <summary>
    /// Number checks. The check switches activate the group; the other flags and the ignore lists
    /// adjust how those checks behave.
    /// </summary>
    [DataContract]
    public class NumbersSettings : BaseSettings
    {
        /// <summary>
        /// Each field stays null until its property is first read or deserialisation assigns a
        /// value, so a profile without a member still reads as false or empty.
        /// </summary>
        private AppSetting<bool> _isFormattingEnabled;
        private AppSetting<bool> _numberRange;
        private AppSetting<bool> _numberSign;
        private AppSetting<bool> _numberWithText;
        private AppSetting<bool> _insconsistentNumbers;
        private AppSetting<bool> _inconsistentMathSign;
        private AppSetting<bool> _strictMathSignMatches;
        private AppSetting<bool> _strictRangeSignMatches;
        private AppSetting<bool> _formattingBasedOnSource;
        private AppSetting<bool> _allowZerosAheadNumbers;
        private AppSetting<bool> _strictSpacing;
        private AppSetting<bool> _checkInsideLockTags;
        private AppSetting<bool> _digitToTextConversion;
        private AppSetting<bool> _omitMeaninglessZeros;
        private AppSetting<bool> _skipFahrenheitInBraces;
        private AppSetting<bool> _skipImperialsInBraces;
        private AppSetting<bool> _skipLess10000;
        private AppSetting<string> _ignoredNumbers;
        private AppSetting<string> _ignoredNumberWithText;


        /// <summary>
        /// Example: with only SkipLess10000 and StrictSpacing true, every term here is false and
        /// the group stays off; turning NumberSign on makes it true whatever the others are. A new
        /// check switch has to be added to this expression, or it cannot turn the group on.
        /// </summary>
        public override bool IsActivated => IsFormattingEnabled.Value || NumberRange.Value || NumberSign.Value || NumberWithText.Value || InsconsistentNumbers.Value || InconsistentMathSign.Value;

        [DataMember]
        public AppSetting<bool> IsFormattingEnabled { get => _isFormattingEnabled ?? (_isFormattingEnabled = new AppSetting<bool>()); set => _isFormattingEnabled = value; }

        [DataMember]
        public AppSetting<bool> NumberRange { get => _numberRange ?? (_numberRange = new AppSetting<bool>()); set => _numberRange = value; }

        [DataMember]
        public AppSetting<bool> NumberSign { get => _numberSign ?? (_numberSign = new AppSetting<bool>()); set => _numberSign = value; }

        [DataMember]
        public AppSetting<bool> NumberWithText { get => _numberWithText ?? (_numberWithText = new AppSetting<bool>()); set => _numberWithText = value; }

        /// <summary>
        /// The property name is also the serialised member name, so renaming it would stop stored
        /// profiles from filling it.
        /// </summary>
        [DataMember]
        public AppSetting<bool> InsconsistentNumbers { get => _insconsistentNumbers ?? (_insconsistentNumbers = new AppSetting<bool>()); set => _insconsistentNumbers = value; }

        [DataMember]
        public AppSetting<bool> InconsistentMathSign { get => _inconsistentMathSign ?? (_inconsistentMathSign = new AppSetting<bool>()); set => _inconsistentMathSign = value; }

        /// <summary>
        /// StrictMathSignMatches and StrictRangeSignMatches only refine the sign and range checks;
        /// IsActivated does not read them.
        /// </summary>
        [DataMember]
        public AppSetting<bool> StrictMathSignMatches { get => _strictMathSignMatches ?? (_strictMathSignMatches = new AppSetting<bool>()); set => _strictMathSignMatches = value; }

        [DataMember]
        public AppSetting<bool> StrictRangeSignMatches { get => _strictRangeSignMatches ?? (_strictRangeSignMatches = new AppSetting<bool>()); set => _strictRangeSignMatches = value; }

        [DataMember]
        public AppSetting<bool> FormattingBasedOnSource { get => _formattingBasedOnSource ?? (_formattingBasedOnSource = new AppSetting<bool>()); set => _formattingBasedOnSource = value; }

        /// <summary>
        /// The flags from here through SkipLess10000 are options of the enabled checks, and none of
        /// them appears in IsActivated.
        /// </summary>
        [DataMember]
        public AppSetting<bool> AllowZerosAheadNumbers { get => _allowZerosAheadNumbers ?? (_allowZerosAheadNumbers = new AppSetting<bool>()); set => _allowZerosAheadNumbers = value; }

        [DataMember]
        public AppSetting<bool> StrictSpacing { get => _strictSpacing ?? (_strictSpacing = new AppSetting<bool>()); set => _strictSpacing = value; }

        [DataMember]
        public AppSetting<bool> CheckInsideLockTags { get => _checkInsideLockTags ?? (_checkInsideLockTags = new AppSetting<bool>()); set => _checkInsideLockTags = value; }

        [DataMember]
        public AppSetting<bool> DigitToTextConversion { get => _digitToTextConversion ?? (_digitToTextConversion = new AppSetting<bool>()); set => _digitToTextConversion = value; }

        [DataMember]
        public AppSetting<bool> OmitMeaninglessZeros { get => _omitMeaninglessZeros ?? (_omitMeaninglessZeros = new AppSetting<bool>()); set => _omitMeaninglessZeros = value; }

        [DataMember]
        public AppSetting<bool> SkipFahrenheitInBraces { get => _skipFahrenheitInBraces ?? (_skipFahrenheitInBraces = new AppSetting<bool>()); set => _skipFahrenheitInBraces = value; }

        [DataMember]
        public AppSetting<bool> SkipImperialsInBraces { get => _skipImperialsInBraces ?? (_skipImperialsInBraces = new AppSetting<bool>()); set => _skipImperialsInBraces = value; }

        [DataMember]
        public AppSetting<bool> SkipLess10000 { get => _skipLess10000 ?? (_skipLess10000 = new AppSetting<bool>()); set => _skipLess10000 = value; }

        /// <summary>
        /// The ignore lists are single strings that start empty rather than null, so readers need
        /// no null check on the value.
        /// </summary>
        [DataMember]
        public AppSetting<string> IgnoredNumbers { get => _ignoredNumbers ?? (_ignoredNumbers = new AppSetting<string>(string.Empty)); set => _ignoredNumbers = value; }

        [DataMember]
        public AppSetting<string> IgnoredNumberWithText { get => _ignoredNumberWithText ?? (_ignoredNumberWithText = new AppSetting<string>(string.Empty)); set => _ignoredNumberWithText = value; }
    }
}
