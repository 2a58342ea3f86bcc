/*
 * Builds the terminology checkers for one criteria object. MEF supplies the word-form,
 * word-finder, suggestion and tokenized-search services once, and every checker it creates shares
 * them. The correct-terms checker depends on CorrectTermsCheck, and the same-tags checker is
 * nested under it, so turning CorrectTermsCheck off also drops the tag check whatever
 * TermShouldBeInSameTags says. The forbidden-terms checker depends only on ForbiddenTermsCheck.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Services;
using Soltenor.Terminology.Checks.Checkers.Implementations.Correct;
using Soltenor.Terminology.Checks.Checkers.Implementations.Forbidden;
using Soltenor.Terminology.Checks.Checkers.Implementations.TermInTags;
using Soltenor.Terminology.Checks.Checkers.Interfaces;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.WordForms.Services.Interfaces;

namespace Soltenor.Terminology.Checks.Checkers.Implementations
{
    /// <summary>
    /// The export makes this the ITerminologyCheckerFactory that MEF hands to importers such as
    /// TerminologyCheckFactory.
    /// </summary>
    [Export(typeof(ITerminologyCheckerFactory))]
    class TerminologyCheckerFactory : ITerminologyCheckerFactory
    {
        private readonly IWordFormsService _wordFormsService;
        private readonly IWordFinder _wordFinder;
        private readonly ISuggestionService _suggestionService;
        private readonly ITokenizedSearchService _tokenizedSearchService;

        [ImportingConstructor]
        public TerminologyCheckerFactory(IWordFormsService wordFormsService, IWordFinder wordFinder, 
            ISuggestionService suggestionService, ITokenizedSearchService tokenizedSearchService)
        {
            _wordFormsService = wordFormsService;
            _wordFinder = wordFinder;
            _suggestionService = suggestionService;
            _tokenizedSearchService = tokenizedSearchService;
        }

        /// <summary>
        /// Checkers are yielded lazily, so each enumeration creates new instances; with both checks
        /// off the sequence is empty.
        /// </summary>
        public IEnumerable<ITerminologyChecker> GetCheckers(TerminologyCheckCriteria criteria)
        {
            if (criteria.Settings.CorrectTermsCheck.Value)
            {
                // Only this checker receives the suggestion service.
                yield return new CorrectTerminologyChecker(_wordFormsService, _wordFinder, _tokenizedSearchService,
                    _suggestionService, criteria);
                            
                if (criteria.Settings.TermShouldBeInSameTags.Value)
                {
                    yield return new TermShouldBeInSameTagsChecker(_wordFormsService, _wordFinder, _tokenizedSearchService, criteria);
                }
            }

            if (criteria.Settings.ForbiddenTermsCheck.Value)
                yield return new ForbiddenTerminologyChecker(_wordFormsService, _wordFinder, _tokenizedSearchService, criteria);                 
        }
    }
}
