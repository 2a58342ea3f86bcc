/*
 * Keeps the letter-case check options: three boolean switches, a list of special letter cases and
 * a list of exclusions. All settings are created on first read. The special list starts empty,
 * while the exclusions start with nine preset strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class LetterCaseSettings : BaseSettings
    {
        private AppSetting<bool> _isInitial;
        private AppSetting<bool> _isUpperCaseAfterLowerCase;
        private AppSetting<bool> _useSpecialLetterCases;
        private AppSetting<List<string>> _specialLetterCaseList;

        private AppSetting<List<string>> _exclusions;

        /// <summary>
        /// Only the three boolean switches can activate the group. SpecialLetterCaseList and
        /// Exclusions never do, so an edited exclusion list on its own leaves the group inactive.
        /// </summary>
        public override bool IsActivated => IsInitial.Value || IsUpperCaseAfterLowerCase.Value || UseSpecialLetterCases.Value;


        [DataMember]
        public AppSetting<bool> IsInitial { get => _isInitial ?? (_isInitial = new AppSetting<bool>()); set => _isInitial = value; }

        [DataMember]
        public AppSetting<bool> IsUpperCaseAfterLowerCase { get => _isUpperCaseAfterLowerCase ?? (_isUpperCaseAfterLowerCase = new AppSetting<bool>()); set => _isUpperCaseAfterLowerCase = value; }

        [DataMember]
        public AppSetting<bool> UseSpecialLetterCases { get => _useSpecialLetterCases ?? (_useSpecialLetterCases = new AppSetting<bool>()); set => _useSpecialLetterCases = value; }

        [DataMember]
        public AppSetting<List<string>> SpecialLetterCaseList { get => _specialLetterCaseList ?? (_specialLetterCaseList = new AppSetting<List<string>>(new List<string>())); set => _specialLetterCaseList = value; }


        /// <summary>
        /// The presets apply only when the field is null. A deserialized or assigned list, even an
        /// empty one, replaces them completely.
        /// </summary>
        [DataMember]
        public AppSetting<List<string>> Exclusions
        {
            get => _exclusions ?? (_exclusions = new AppSetting<List<string>>(new List<string>
            {
                "mW",
                "kW",
                "kWh",
                "mAh",
                "kHz",
                "mV",
                "kV",
                "kPa",
                "mmІ"
            }));
            set => _exclusions = value;
        }
    }
}
