/*
 * Holds the spelling and grammar options as stored boolean settings, each created on first read
 * when missing, plus two computed values that are not serialized. Activation follows SpellCheck
 * alone. The Hunspell choice is derived from the Word engine option and from whether Word is
 * installed, which is queried through the service locator on each read.
 */
using System.Runtime.Serialization;
using CommonServiceLocator;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Utilities.Enviroments;

namespace Soltenor.Core.AppSettings.SpecificSettings.Spelling
{
    [DataContract]
    public class SpellingSettings : BaseSettings
    {
        private AppSetting<bool> _grammarCheck;
        private AppSetting<bool> _spellCheck;
        private AppSetting<bool> _wordEngine;
        private AppSetting<bool> _ignoreUppercaseIfFoundInSource;
        private AppSetting<bool> _ignoreWordsWithOneLetter;
        private AppSetting<bool> _ignoreIfFoundInSource;
        private AppSetting<bool> _ignoreUntranslatableWords;
        private AppSetting<bool> _generateSuggestions;
        private AppSetting<bool> _ignoreWithNumbers;
        private AppSetting<bool> _ignoreMixedCase;
        private AppSetting<bool> _ignoreUppercase;
        
        /// <summary>
        /// GrammarCheck and the ignore options do not affect activation, so the group is inactive
        /// whenever SpellCheck is off.
        /// </summary>
        public override bool IsActivated => SpellCheck.Value;
        [DataMember]
        public AppSetting<bool> GrammarCheck { get => _grammarCheck ?? (_grammarCheck = new AppSetting<bool>()); set => _grammarCheck = value; }
        [DataMember]
        public AppSetting<bool> SpellCheck { get => _spellCheck ?? (_spellCheck = new AppSetting<bool>()); set => _spellCheck = value; }
        [DataMember]
        public AppSetting<bool> WordEngine { get => _wordEngine ?? (_wordEngine = new AppSetting<bool>()); set => _wordEngine = value; }
        [DataMember]
        public AppSetting<bool> GenerateSuggestions { get => _generateSuggestions ?? (_generateSuggestions = new AppSetting<bool>()); set => _generateSuggestions = value; }
        [DataMember]
        public AppSetting<bool> IgnoreWithNumbers { get => _ignoreWithNumbers ?? (_ignoreWithNumbers = new AppSetting<bool>()); set => _ignoreWithNumbers = value; }
        [DataMember]
        public AppSetting<bool> IgnoreMixedCase { get => _ignoreMixedCase ?? (_ignoreMixedCase = new AppSetting<bool>()); set => _ignoreMixedCase = value; }
        /// <summary>
        /// This is the only option here created with true, so a missing IgnoreUppercase member
        /// comes back on. The other options use the parameterless AppSetting&lt;bool&gt; value.
        /// </summary>
        [DataMember]
        public AppSetting<bool> IgnoreUppercase { get => _ignoreUppercase ?? (_ignoreUppercase = new AppSetting<bool>(true)); set => _ignoreUppercase = value; }
        [DataMember]
        public AppSetting<bool> IgnoreUppercaseIfFoundInSource { get => _ignoreUppercaseIfFoundInSource ?? (_ignoreUppercaseIfFoundInSource = new AppSetting<bool>()); set => _ignoreUppercaseIfFoundInSource = value; }
        [DataMember]
        public AppSetting<bool> IgnoreUntranslatableWords { get => _ignoreUntranslatableWords ?? (_ignoreUntranslatableWords = new AppSetting<bool>()); set => _ignoreUntranslatableWords = value; }
        [DataMember]
        public AppSetting<bool> IgnoreIfFoundInSource { get => _ignoreIfFoundInSource ?? (_ignoreIfFoundInSource = new AppSetting<bool>()); set => _ignoreIfFoundInSource = value; }
        [DataMember]
        public AppSetting<bool> IgnoreWordsWithOneLetter { get => _ignoreWordsWithOneLetter ?? (_ignoreWordsWithOneLetter = new AppSetting<bool>()); set => _ignoreWordsWithOneLetter = value; }
        /// <summary>
        /// A new instance is built on each read, so changing its value stores nothing. It is true
        /// when the Word engine is off or Word is not installed; for example, WordEngine on with
        /// Word missing still yields true.
        /// </summary>
        public AppSetting<bool> HunspellEngine => new AppSetting<bool>(!WordEngine.Value || !IsWordInstalled);
        /// <summary>
        /// Resolves IEnviromentUtility from ServiceLocator.Current on every read, so the locator
        /// must be configured before this property or HunspellEngine is used.
        /// </summary>
        public bool IsWordInstalled => ServiceLocator.Current.GetInstance<IEnviromentUtility>().IsWordInstalled;
    }
}
