/*
 * Turns check criteria into a spelling check. It reads the spelling settings into a
 * SpellingOptions for the target language. It asks the checker factory for checkers matching the
 * engine and language, and reports each fake checker as a problem. It returns an EmptyCheck when
 * no real checker is required; otherwise it returns a SpellingCheck built from the real checkers,
 * the filters for the options and the shared tokenizer.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Spelling.Checks.Checkers.Interfaces;
using Soltenor.Spelling.Checks.Filters.Interfaces;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Domain.Criterias;
using Soltenor.Utilities.Languages;
using Soltenor.Core.Domain.Enums;
using Soltenor.Spelling.Checks.Services.Interfaces;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Presentation.Problems.Services.Interfaces;
using Soltenor.Core.Services;

namespace Soltenor.Spelling.Checks
{
    /// <summary>
    /// Represents a factory for creation <see cref="SpellingCheck"/>s
    /// </summary>
    [Export(typeof(ICheckFactory))]
    internal class SpellingCheckFactory : BaseCheckFactory
    {
        /// <summary>
        /// Receives one problem per fake checker found while creating a check.
        /// </summary>
        private readonly IProblemsService _problemsService;
        private readonly ISpellingCheckerFactory _spellingCheckerFactory;
        private readonly ISpellingFilterFactory _spellingFilterFactory;
        /// <summary>
        /// Shared with each SpellingCheck created here and also used to split untranslatable
        /// entries into words.
        /// </summary>
        private readonly ITokenizationService _tokenizationService;

        /// <summary>
        /// Marks every check from this factory as belonging to the spelling category.
        /// </summary>
        public override CheckPartType PartType
        {
            get { return CheckPartType.Spelling; }
        }

        public override bool IsActive
        {
            // The setting is read on every access, so toggling spell checking takes effect without
            // recreating the factory.
            get { return Settings.Spelling.SpellCheck.Value; }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="SpellingCheckFactory"/> class
        /// </summary>
        [ImportingConstructor]
        public SpellingCheckFactory(IProblemsService problemsService,
            ISpellingCheckerFactory spellingCheckerFactory,
            ISpellingFilterFactory spellingFilterFactory,
            IAppSettingsService settingsService,
            ITokenizationService tokenizationService
            ) : base(settingsService)
        {
            _problemsService = problemsService;
            _spellingCheckerFactory = spellingCheckerFactory;
            _spellingFilterFactory = spellingFilterFactory;
            _tokenizationService = tokenizationService;
        }

        #endregion

        /// <summary>
        /// Creates new instance of <see cref="SpellingCheck"/> specified by criteria value
        /// </summary>
        /// <param name="criteria">Parameters for creating instance of <see cref="SpellingCheck"/></param>
        /// <returns>Instance of <see cref="SpellingCheck"/> class</returns>
        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // The Hunspell setting selects between the two engines. True gives Hunspell and false
            // gives Word. Untranslatables are tokenized with the source language, while the
            // alphabet comes from the target culture's settings.
            var options = new SpellingOptions
            {
                EngineType = Settings.Spelling.HunspellEngine.Value ? SpellingEngineType.Hunspell : SpellingEngineType.Word,
                IgnoreWithNumbers = Settings.Spelling.IgnoreWithNumbers.Value,
                IgnoreIfFoundInSource = Settings.Spelling.IgnoreIfFoundInSource.Value,
                IgnoreMixedCase = Settings.Spelling.IgnoreMixedCase.Value,
                IgnoreOneLetterWords = Settings.Spelling.IgnoreWordsWithOneLetter.Value,
                IgnoreUntranslatables = Settings.Spelling.IgnoreUntranslatableWords.Value,
                IgnoreUpperCase = Settings.Spelling.IgnoreUppercase.Value,
                IgnoreUpperCaseIfFoundInSource = Settings.Spelling.IgnoreUppercaseIfFoundInSource.Value,
                ShouldGenerateSuggestions = Settings.Spelling.GenerateSuggestions.Value, 
                Untranslatables = GetUntranslatableWords(criteria.Languages.Source, Settings.Formal.Untranslatables.UntranslatablesList.Value).ToList(),
                Language = criteria.Languages.Target,
                Alphabet = Settings.GetCultureSettings(criteria.Languages.Target).Alphabets.Alphabet.Value
            };
            // Delegates to the private overload, which works only from the assembled options.
            return CreateCheck(options);
        }

        /// <summary>
        /// Creates new instance of <see cref="SpellingCheck"/>
        /// </summary>
        /// <param name="options">Options which will be applied to newly created check</param>
        /// <returns>Instance of <see cref="SpellingCheck"/> class</returns>
        private ICheck CreateCheck(SpellingOptions options)
        {
            // Carries just the engine and language, the two values that choose checkers.
            var spellingCheckerCriteria = new SpellingCheckerCriteria
            {
                EngineType = options.EngineType,
                Language = options.Language
            };
            // Checkers depend on both the engine type and the target language, so the same factory
            // can return different sets per language pair.
            var checkers = _spellingCheckerFactory.GetCheckers(spellingCheckerCriteria).ToList();
            // Fake checkers are kept separately because they only produce problem entries and
            // never take part in checking words.
            var fakeCheckers = checkers.OfType<IFakeSpellingChecker>().ToList();
            // Each problem takes its text from the fake checker itself and is typed as a spelling
            // problem.
            var problems = fakeCheckers.Select(fc => new Problem(fc.GetErrorMessage(),
                                                                 fc.GetErrorDescription(),
                                                                 ProblemType.Spelling));

            // Problems are added before deciding whether a check is built, so they are recorded
            // even when an EmptyCheck is returned.
            _problemsService.AddRange(problems);
            // All returns true on an empty list. So when every checker was fake, an EmptyCheck is
            // returned, and a SpellingCheck is built only if at least one remaining checker is not
            // Optional.
            var truelyCheckers = checkers.Except(fakeCheckers).ToList();
            // If all checkers is dummy checkers
            if (truelyCheckers.All(x => x.CheckerType == SpellingCheckerType.Optional))
                return new EmptyCheck();

            // Filters are chosen from the full options, such as the ignore flags and
            // untranslatables.
            var filters = _spellingFilterFactory.GetFilters(options).ToList();

            // SpellingCheck reports a word only when every checker in this list rejects it, so
            // optional checkers can still clear a word here.
            return new SpellingCheck(_tokenizationService, filters, truelyCheckers, options);
        }


        private IEnumerable<string> GetUntranslatableWords(Language language, IEnumerable<string> untranslatables)
        {
            // One list entry may yield several tokens, and each token's text becomes a separate
            // untranslatable word.
            return untranslatables.SelectMany(u => _tokenizationService.Tokenize(language, u).Select(t => t.Text));
        }
    }
}
