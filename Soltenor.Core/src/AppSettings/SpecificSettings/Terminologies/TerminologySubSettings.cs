/*
 * Holds the options both source and target terminology sub-settings inherit, a whole-word flag, a
 * threshold and case sensitivity, each a serialized AppSetting that its getter creates when null.
 */
using Soltenor.Core.AppSettings.Implementations;
using System.Runtime.Serialization;


namespace Soltenor.Core.AppSettings.SpecificSettings.Terminologies
{
    [DataContract]
    public class TerminologySubSettings : BaseCompositeSettings
    {
        private AppSetting<bool> _wholeWords;
        [DataMember]
        public AppSetting<bool> WholeWords
        {
            get => _wholeWords ??= new AppSetting<bool>();
            set => _wholeWords = value;
        }

        private AppSetting<int> _wholeWordsThreshold;
        [DataMember]
        public AppSetting<int> WholeWordsThreshold
        {
            // When the field is null, the wrapper is created with 5 passed to its constructor.
            get => _wholeWordsThreshold ??= new AppSetting<int>(5);
            set => _wholeWordsThreshold = value;
        }

        private AppSetting<bool> _isCaseSensitive;
        [DataMember]
        public AppSetting<bool> IsCaseSensitive
        {
            get => _isCaseSensitive ?? (_isCaseSensitive = new AppSetting<bool>());
            set => _isCaseSensitive = value;
        }
    }
}
