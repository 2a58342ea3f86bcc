/*
 * Lists, per culture, the punctuation characters that take a space before or after them, the ones
 * that must have none and the ones that need a hard space. It also keeps a list of abbreviations.
 * Each string default is a run of punctuation characters or empty, and each setting is created
 * lazily on its first read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;


namespace Soltenor.Core.AppSettings.SpecificSettings.CultureDependent
{
    [DataContract]
    public class PunctuationsCultureSpecificSettings
    {
        private AppSetting<string> _spacingBefore;
        private AppSetting<string> _spacingAfter;
        private AppSetting<string> _spacingNoBefore;
        private AppSetting<string> _spacingNoAfter;
        private AppSetting<string> _hardSpacingBefore;
        private AppSetting<string> _hardSpacingAfter;
        private AppSetting<List<string>> _abbreviations;

        [DataMember]
        public AppSetting<string> SpacingBefore
        {
            // An empty string is the default here and for both hard-spacing settings, so no
            // characters are listed until a culture sets them.
            get => _spacingBefore ?? (_spacingBefore = new AppSetting<string>(string.Empty));
            set => _spacingBefore = value;
        }

        [DataMember]
        public AppSetting<string> SpacingAfter
        {
            // The default lists the period, ellipsis, comma, colon, semicolon, exclamation mark
            // and question mark.
            get => _spacingAfter ?? (_spacingAfter = new AppSetting<string>(".…,:;!?"));
            set => _spacingAfter = value;
        }

        [DataMember]
        public AppSetting<string> SpacingNoBefore
        {
            // The default repeats the SpacingAfter characters and adds the right single quotation
            // mark ’, which on its own is also the SpacingNoAfter default.
            get => _spacingNoBefore ?? (_spacingNoBefore = new AppSetting<string>(".…,:;!?’"));
            set => _spacingNoBefore = value;
        }

        [DataMember]
        public AppSetting<string> SpacingNoAfter 
        {
            get => _spacingNoAfter ?? (_spacingNoAfter = new AppSetting<string>("’"));
            set => _spacingNoAfter = value;
        }

        [DataMember]
        public AppSetting<string> HardSpacingBefore 
        {
            get => _hardSpacingBefore ?? (_hardSpacingBefore = new AppSetting<string>(string.Empty));
            set => _hardSpacingBefore = value;
        }

        [DataMember]
        public AppSetting<string> HardSpacingAfter 
        {
            get => _hardSpacingAfter ?? (_hardSpacingAfter = new AppSetting<string>(string.Empty));
            set => _hardSpacingAfter = value;
        }

        [DataMember]
        public AppSetting<List<string>> Abbreviations
        {
            // Abbreviations start as an empty list, created separately for each instance.
            get => _abbreviations ?? (_abbreviations = new AppSetting<List<string>>(new List<string>()));
            set => _abbreviations = value;
        }
    }
}
