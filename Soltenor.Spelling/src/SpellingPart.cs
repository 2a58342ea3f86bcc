using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Parts.Implementations;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Messaging;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Spelling.Checks;
using Soltenor.Spelling.Domain;
using Soltenor.Utilities.Languages;

namespace Soltenor.Spelling
{
    /// <summary>
    /// The spelling part: runs the spelling checks, and rechecks the units holding a word once
    /// that word is added to or removed from a user dictionary.
    /// </summary>
    [Export]
    [Export(typeof(ICheckPart))]
    public class SpellingPart : BaseCheckPart<SpellingError>
    {
        public override CheckPartType PartType => CheckPartType.Spelling;

        /// <summary>
        /// True when the last run had a real spelling check (a dictionary) for some language pair.
        /// </summary>
        public bool HasSupportedLanguages => _languagesChecks.Values.Any(checks => checks.OfType<SpellingCheck>().Any());

        [ImportingConstructor]
        public SpellingPart(ICheckFactoryCreator factoryCreator, IProtectionService protectionService, IEventBus eventBus,
            IBlFileService blFileService, ILanguageService languageService, IErrorStorage errorStorage)
            : base(factoryCreator, protectionService, eventBus, blFileService, languageService, errorStorage)
        {
            eventBus.Subscribe<UserDictionaryChangedMessage>(this, m => RecheckWord(m.Word, m.Language));
        }

        private void RecheckWord(string word, Language language)
        {
            // The units are copied first: rechecking adds them to the same word cache again.
            var units = GetChecksByLanguage(language.Id)
                .OfType<SpellingCheck>()
                .SelectMany(check => check.GetTransaltionUnitsByWord(word.ToLower().Trim()))
                .ToList();

            RecheckTranslationUnits(units);
        }
    }
}
