/*
 * Creates the grammar check for a run while the grammar setting is on. CreateCheck asks for a
 * checker of the Word engine type. When the factory returns a fake checker because the target
 * language is unsupported, its message and description go to the problems service as a grammar
 * problem, and an EmptyCheck is returned. Otherwise the checker is wrapped in a GrammarCheck whose
 * options name the target language.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Implementations;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.ErrorConverters.Factories;
using Soltenor.Grammar.Checks.Checkers;
using Soltenor.Grammar.Domain;
using Soltenor.Presentation.Problems.Models;
using Soltenor.Presentation.Problems.Services.Interfaces;

namespace Soltenor.Grammar.Checks
{
    [Export(typeof(ICheckFactory))]
    class GrammarCheckFactory : BaseCheckFactory
    {
        private readonly IGrammarCheckersFactory _grammarCheckersFactory;
        private readonly IProblemsService _problemsService;
        private readonly IErrorConvertersFactory _errorErrorConvertersFactory;

        public override CheckPartType PartType => CheckPartType.Grammar;
        /// <summary>
        /// Evaluated on each access from the GrammarCheck setting under Spelling.
        /// </summary>
        public override bool IsActive => Settings.Spelling.GrammarCheck.Value;

        [ImportingConstructor]
        public GrammarCheckFactory(IAppSettingsService settingsService,
                                        IGrammarCheckersFactory grammarCheckersFactory,
                                        IProblemsService problemsService,
                                        IErrorConvertersFactory errorErrorConvertersFactory) : base(settingsService) 
        {
            _grammarCheckersFactory = grammarCheckersFactory;
            _problemsService = problemsService;
            _errorErrorConvertersFactory = errorErrorConvertersFactory;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            var checker = _grammarCheckersFactory.CreateChecker(GrammarEngineType.Word, criteria);

            if (checker is IFakeGrammarChecker fakeChecker)
            {
                var problem = new Problem(fakeChecker.ErrorMessage, fakeChecker.ErrorDescription, ProblemType.Grammar);
                _problemsService.Add(problem);
                return new EmptyCheck();
            }

            // GrammarCheck passes this language to the engine, which maps it to an engine language
            // id.
            var options = new GrammarOptions
            {
                Language = criteria.Languages.Target
            };

            return new GrammarCheck(checker, options, _errorErrorConvertersFactory);
        }
    }
}
