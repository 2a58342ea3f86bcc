/*
 * Runs terminology checks over translation units and rechecks the affected units when a word form
 * changes. A full Check first clears the view factory's cached state, then hands off to the base
 * class. A WordFormChangedMessage from the event bus takes the first check for the word's language
 * and, if it is a TerminologyCheck, rechecks each unit that check links to the word. Rechecking a
 * single unit instead runs every TerminologyCheck for the unit's language pair. In both cases the
 * new errors go to the error storage.
 */
using System.Collections.Generic;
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
using Soltenor.Core.Segments;
using Soltenor.Terminology.Checks;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Core.Tasks;
using Soltenor.Terminology.WordForms;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology {
    [Export]
    [Export(typeof(ICheckPart))]
    public class TerminologyPart : BaseCheckPart<TerminologyError> {
        private readonly ITranslationUnitViewFactory _translationUnitViewFactory;

        public override CheckPartType PartType => CheckPartType.Terminology;

        [ImportingConstructor]
        public TerminologyPart(ICheckFactoryCreator factoryCreator, IProtectionService protectionService,
            IEventBus eventBus, IBlFileService blFileService, ILanguageService languageService,
            IErrorStorage errorStorage, ITranslationUnitViewFactory translationUnitViewFactory) : base(factoryCreator, protectionService, eventBus, blFileService,
            languageService, errorStorage) {
            _translationUnitViewFactory = translationUnitViewFactory;
            // The subscription is made once, in the constructor, so every later word-form change
            // on the bus reaches RecheckWord with the changed form.
            eventBus.Subscribe<WordFormChangedMessage>(this, m => RecheckWord(m.ChangedWordForm));
        }

        /// <summary>
        /// The views cached from a previous run are cleared once, before the checks of all language pairs run.
        /// </summary>
        public override void Check(List<ITranslationUnit> units, TaskCriteria criteria) {
            _translationUnitViewFactory.ClearState();
            base.Check(units, criteria);
        }

        protected override void RecheckTranslationUnit(ITranslationUnit tu) {
            // When rechecking is off, or no checks exist for this language pair, the method
            // returns and leaves the stored errors unchanged.
            if (!RecheckEnabled(tu) || !_languagesChecks.ContainsKey(tu.Languages)) {
                return;
            }

            // Errors from every TerminologyCheck of the pair are merged, with null as the word,
            // and passed to storage in a single Update call.
            var errors = _languagesChecks[tu.Languages]
                .OfType<TerminologyCheck>()
                .ToList()
                .SelectMany(check => check.RecheckTu(tu, null, true))
                .OfType<TerminologyError>()
                .ToList();

            _errorStorage.Update(tu, errors);
        }

        private void RecheckWord(WordForm word) {
            // Only the first check for the word's language is looked at. If there is none, or it
            // is not a TerminologyCheck, the change is ignored.
            if (!(GetChecksByLanguage(word.Lcid).FirstOrDefault() is TerminologyCheck check)) {
                return;
            }

            foreach (var tu in GetAffectedUnits(check, word)) {
                RecheckTranslationUnit(tu, word, check);
            }
        }

        private List<ITranslationUnit> GetAffectedUnits(TerminologyCheck check, WordForm word) {
            return check.GetByWord(word).ToList();
        }

        private void RecheckTranslationUnit(ITranslationUnit tu, WordForm word, TerminologyCheck check) {
            if (!RecheckEnabled(tu)) {
                return;
            }

            // Unlike the OfType filter in the other overload, this cast expects every returned
            // error to be a TerminologyError.
            var errors = check.RecheckTu(tu, word, true)
                .Select(e => (TerminologyError) e)
                .ToList();

            _errorStorage.Update(tu, errors);
        }
    }
}
