/*
 * Holds the terminology check options: a word-forms path, several boolean switches, a term list
 * and separate source and target sub-settings, each serialized as a data-contract member and
 * created by its getter when null. IsActivated depends only on the correct-terms and
 * forbidden-terms switches.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Implementations;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Core.AppSettings.SpecificSettings.Terminologies
{
    [DataContract]
    public class TerminologySettings : BaseSettings
    {
        private AppSetting<string> _wordFormsPath;
        [DataMember]
        public AppSetting<string> WordFormsPath
        {
            get => _wordFormsPath ??= new AppSetting<string>();
            set => _wordFormsPath = value;
        }

        private AppSetting<bool> _correctTermsCheck;
        [DataMember]
        public AppSetting<bool> CorrectTermsCheck
        {
            get => _correctTermsCheck ??= new AppSetting<bool>();
            set => _correctTermsCheck = value;
        }

        private AppSetting<bool> _correctTermsCheckMatchAllSourceTerms;
        [DataMember]
        public AppSetting<bool> CorrectTermsCheckMatchAllSourceTerms
        {
            get => _correctTermsCheckMatchAllSourceTerms ??= new AppSetting<bool>();
            set => _correctTermsCheckMatchAllSourceTerms = value;
        }

        private AppSetting<bool> _skipTerminologyInUntranslatablesList;
        [DataMember]
        public AppSetting<bool> SkipTerminologyInUntranslatablesList
        {
            get => _skipTerminologyInUntranslatablesList ??= new AppSetting<bool>();
            set => _skipTerminologyInUntranslatablesList = value;
        }

        private AppSetting<bool> _forbiddenTermsCheck;
        [DataMember]
        public AppSetting<bool> ForbiddenTermsCheck
        {
            get => _forbiddenTermsCheck ??= new AppSetting<bool>();
            set => _forbiddenTermsCheck = value;
        }

        private AppSetting<bool> _forbiddenCanAppearInSource;
        [DataMember]
        public AppSetting<bool> ForbiddenCanAppearInSource
        {
            get => _forbiddenCanAppearInSource ??= new AppSetting<bool>();
            set => _forbiddenCanAppearInSource = value;
        }

        private AppSetting<bool> _termShouldBeInSameTags;
        [DataMember]
        public AppSetting<bool> TermShouldBeInSameTags
        {
            get => _termShouldBeInSameTags ??= new AppSetting<bool>();
            set => _termShouldBeInSameTags = value;
        }

        private AppSetting<bool> _enableReverseTerminologyCheck;
        [DataMember]
        public AppSetting<bool> EnableReverseTerminologyCheck
        {
            get => _enableReverseTerminologyCheck ??= new AppSetting<bool>();
            set => _enableReverseTerminologyCheck = value;
        }

        private AppSetting<List<Term>> _terms;
        [DataMember]
        public AppSetting<List<Term>> Terms
        {
            get
            {
                // There are two repair paths. A null field gets a new wrapper around an empty
                // list, while a wrapper whose Value is null keeps its identity and only gets a new
                // empty list, assigned inside the scope from AppSettingEventSuppression.Suppress()
                // that is disposed right after that one assignment. Unlike the other getters, this
                // one therefore guarantees Terms.Value is a list whenever it returns.
                if (_terms == null)
                    _terms = new AppSetting<List<Term>>(new List<Term>());
                else if (_terms.Value == null)
                    using (AppSettingEventSuppression.Suppress())
                        _terms.Value = new List<Term>();
                return _terms;
            }
            set => _terms = value;
        }

        private SourceTerminologySubSettings _sourceSettings;
        [DataMember]
        public SourceTerminologySubSettings SourceSettings
        {
            // Source and target use distinct types carrying the same inherited members, and each
            // getter creates its own instance, so two unset sides do not share one object.
            get => _sourceSettings ??= new SourceTerminologySubSettings();
            set => _sourceSettings = value;
        }

        private TargetTerminologySubSettings _targetSettings;
        [DataMember]
        public TargetTerminologySubSettings TargetSettings
        {
            get => _targetSettings ??= new TargetTerminologySubSettings();
            set => _targetSettings = value;
        }

        /// <summary>
        /// True when either check is on and false only when both are off; for example,
        /// CorrectTermsCheck false and ForbiddenTermsCheck true gives true. The reverse check and
        /// the other switches do not affect it, and reading the two properties creates their
        /// wrappers if they are still null.
        /// </summary>
        public override bool IsActivated => CorrectTermsCheck.Value || ForbiddenTermsCheck.Value;
    }
}
