/*
 * Describes how numbers are written in one culture: the decimal and group separators, the number
 * sign and the range sign. It also holds whether spaces are needed around ranges or after signs, a
 * digit-to-text collection and language-specific regex strings. Every setting is created lazily
 * with a default on its first read, so callers always get a non-null AppSetting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.SpecificSettings.CultureDependent
{
    [DataContract]
    public class NumberCultureSpecificSettings
    {
        private AppSetting<char> _decimalSign;
        private AppSetting<char> _groupSeparator;
        private AppSetting<string> _numberSign;
        private AppSetting<char> _rangeSign;
        private AppSetting<bool> _rangeSpaceNeeded;
        private AppSetting<bool> _signSpaceAfter;
        private AppSetting<ObservableCollection<DigitText>> _digitsToText;
        private AppSetting<List<string>> _formattingVersionPrefixRegexesLanguageSpecific;

        [DataMember]
        public AppSetting<char> DecimalSign
        {
            // The defaults are '.' for the decimal sign and ',' for the group separator, the same
            // characters the invariant culture uses. Both settings are single chars, so a
            // separator longer than one character can't be stored here.
            get => _decimalSign ?? (_decimalSign = new AppSetting<char>('.'));
            set => _decimalSign = value;
        }

        [DataMember]
        public AppSetting<char> GroupSeparator
        {
            get => _groupSeparator ?? (_groupSeparator = new AppSetting<char>(','));
            set => _groupSeparator = value;
        }

        [DataMember]
        public AppSetting<string> NumberSign
        {
            // Unlike the char settings, the number sign is a string with the default "#", so it
            // can hold more than one character. The range sign below defaults to the hyphen-minus
            // '-'.
            get => _numberSign ?? (_numberSign = new AppSetting<string>("#"));
            set => _numberSign = value;
        }

        [DataMember]
        public AppSetting<char> RangeSign
        {
            get => _rangeSign ?? (_rangeSign = new AppSetting<char>('-'));
            set => _rangeSign = value;
        }

        [DataMember]
        public AppSetting<bool> RangeSpaceNeeded
        {
            // This flag and SignSpaceAfter are built without an argument, so they start with
            // whatever AppSetting<bool> supplies by default.
            get => _rangeSpaceNeeded ?? (_rangeSpaceNeeded = new AppSetting<bool>());
            set => _rangeSpaceNeeded = value;
        }

        [DataMember]
        public AppSetting<bool> SignSpaceAfter
        {
            get => _signSpaceAfter ?? (_signSpaceAfter = new AppSetting<bool>());
            set => _signSpaceAfter = value;
        }

        [DataMember]
        public AppSetting<ObservableCollection<DigitText>> DigitsToText
        {
            // Starts as an empty ObservableCollection, which raises change notifications when
            // items are added or removed, so listeners on the collection see edits.
            get => _digitsToText ?? (_digitsToText = new AppSetting<ObservableCollection<DigitText>>(new ObservableCollection<DigitText>()));
            set => _digitsToText = value;
        }

        [DataMember]
        public AppSetting<List<string>> FormattingVersionPrefixRegexesLanguageSpecific
        {
            // The regex list also starts empty. Its entries are stored as plain strings, not as
            // compiled patterns.
            get => _formattingVersionPrefixRegexesLanguageSpecific ?? (_formattingVersionPrefixRegexesLanguageSpecific = new AppSetting<List<string>>(new List<string>()));
            set => _formattingVersionPrefixRegexesLanguageSpecific = value;
        }
    }
}
