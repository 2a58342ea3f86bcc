/*
 * Connects terminology checking to the general check pipeline. MEF discovers it as an
 * ICheckFactory. CreateCheck turns the current application settings into a
 * TerminologyCheckCriteria and hands it to a new TerminologyCheck, together with the checker,
 * filter and view factories and the text services. The factory is active when correct-terms or
 * forbidden-terms checking is on. These are the same two switches TerminologyCheckerFactory uses
 * to decide which checkers to build.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Services;
using Soltenor.Terminology.Checks.Checkers.Interfaces;
using Soltenor.Terminology.Checks.Filters.Intefaces;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.Checks
{
    [Export(typeof (ICheckFactory))]
    class TerminologyCheckFactory : BaseCheckFactory
    {
        private readonly ITerminologyCheckerFactory _terminologyCheckerFactory;
        private readonly ITerminologyFilterFactory _terminologyFilterFactory;
        private readonly ITranslationUnitViewFactory _translationUnitViewFactory;
        private readonly IWordFormsService _wordFormsService;
        private readonly ILanguageService _languageService;
        private readonly ITokenizedSearchService _tokenizedSearchService;
        private readonly ITokenizationService _tokenizationService;

        public override CheckPartType PartType => CheckPartType.Terminology;

        /// <summary>
        /// Same-tags checking alone does not activate the factory, because it only runs under
        /// CorrectTermsCheck.
        /// </summary>
        public override bool IsActive =>
            Settings.Terminology.CorrectTermsCheck.Value || Settings.Terminology.ForbiddenTermsCheck.Value;

        [ImportingConstructor]
        public TerminologyCheckFactory(ITerminologyCheckerFactory terminologyCheckerFactory, ITerminologyFilterFactory terminologyFilterFactory,
            ITranslationUnitViewFactory translationUnitViewFactory, IWordFinder wordFinder, IAppSettingsService settingsService, 
            IWordFormsService wordFormsService, ILanguageService languageService,
            ITokenizedSearchService tokenizedSearchService, ITokenizationService tokenizationService)
            : base(settingsService)
        {
            _terminologyCheckerFactory = terminologyCheckerFactory;
            _terminologyFilterFactory = terminologyFilterFactory;
            _translationUnitViewFactory = translationUnitViewFactory;
            _wordFormsService = wordFormsService;
            _languageService = languageService;
            _tokenizedSearchService = tokenizedSearchService;
            _tokenizationService = tokenizationService;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {          
            // Each call builds new criteria from the settings as they are at that moment.
            var checkCriteria = new TerminologyCheckCriteria()
            {
                Settings = Settings.Terminology,
                IsUntranslatablesChecksEnabled = Settings.Formal.Untranslatables.IsUntranslatablesEnabled.Value,
                UntranslatableWords = Settings.Formal.Untranslatables.UntranslatablesList.Value
            };

            // Both branches replace the list set in the initializer. When source matching is
            // case-sensitive, the settings list itself is passed on. Otherwise a new lower-cased
            // copy is made with the current culture, so 'API' becomes 'api'.
            if (Settings.Terminology.SourceSettings.IsCaseSensitive.Value)
            {
                checkCriteria.UntranslatableWords = Settings.Formal.Untranslatables.UntranslatablesList.Value;
            }
            else
            {
                checkCriteria.UntranslatableWords =
                    Settings.Formal.Untranslatables.UntranslatablesList.Value.Select(x => x.ToLower()).ToList();
            }

            // Each call returns a new TerminologyCheck, but the factories passed to it are the
            // single instances imported here. Any view cache held by the view factory is therefore
            // shared by every check this factory creates.
            return new TerminologyCheck(
                _terminologyCheckerFactory, _terminologyFilterFactory, _translationUnitViewFactory,
                checkCriteria, _wordFormsService, _languageService, _tokenizedSearchService, _tokenizationService);
        }
    }
}
