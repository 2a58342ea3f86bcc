/*
 * Serializable grammar settings made of three boolean switches, each created lazily by its getter.
 * A null backing field, for example after deserialization without that member, never reaches
 * callers.
 */
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Grammar
{
    [DataContract]
    public class GrammarSettings : BaseSettings
    {
        private AppSetting<bool> _grammarCheck;
        private AppSetting<bool> _wordEngine;
        private AppSetting<bool> _languageToolEngine;

        [DataMember]
        public AppSetting<bool> GrammarCheck
        {
            // The new AppSetting is stored in the field, so later reads and changes act on the
            // same instance.
            get { return _grammarCheck ?? (_grammarCheck = new AppSetting<bool>()); }
            set { _grammarCheck = value; }
        }

        [DataMember]
        public AppSetting<bool> WordEngine
        {
            get { return _wordEngine ?? (_wordEngine = new AppSetting<bool>()); }
            set { _wordEngine = value; }
        }

        [DataMember]
        public AppSetting<bool> LanguageToolEngine
        {
            // Reassigning null makes the next read create a fresh default setting.
            get { return _languageToolEngine ?? (_languageToolEngine = new AppSetting<bool>()); }
            set { _languageToolEngine = value; }
        }
    }
}
