/*
 * Stores the blacklist check options: an enable flag, a flag about words appearing in the source,
 * and a word list. Each setting is built on first read, and the list starts as an empty
 * List<string>. Only the enable flag decides IsActivated, so the group counts as activated when
 * the flag is on even if the word list is empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class BlacklistSettings : BaseSettings
    {
        private AppSetting<bool> _isBlacklistEnabled;
        private AppSetting<bool> _wordsCanAppearsInSource;
        private AppSetting<List<string>> _blacklistedWords;


        public override bool IsActivated => IsBlacklistEnabled.Value;


        [DataMember]
        public AppSetting<bool> IsBlacklistEnabled { get => _isBlacklistEnabled ?? (_isBlacklistEnabled = new AppSetting<bool>()); set => _isBlacklistEnabled = value; }


        [DataMember]
        public AppSetting<bool> WordsCanAppearsInSource { get => _wordsCanAppearsInSource ?? (_wordsCanAppearsInSource = new AppSetting<bool>()); set => _wordsCanAppearsInSource = value; }


        [DataMember]
        public AppSetting<List<string>> BlacklistedWords { get => _blacklistedWords ?? (_blacklistedWords = new AppSetting<List<string>>(new List<string>())); set => _blacklistedWords = value; }
    }
}
