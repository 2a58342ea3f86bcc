/*
 * Reports forbidden translations of source terms that appear in the target text. For each term
 * range in the view whose term lists forbidden translations, it expands them into normalized
 * variations for the target language and searches the target for each variation. It yields one
 * terminology error per term with at least one hit. Nothing runs until the caller enumerates the
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.TranslationUnits;
using Soltenor.Terminology.WordForms.Services.Interfaces;

namespace Soltenor.Terminology.Checks.Checkers.Implementations.Forbidden
{
    class ForbiddenTerminologyChecker : BaseTerminologyChecker
    {
        public ForbiddenTerminologyChecker(IWordFormsService wordFormsService, IWordFinder wordFinder, 
            ITokenizedSearchService tokenizedSearchService, TerminologyCheckCriteria criteria)
            : base(wordFormsService, wordFinder, tokenizedSearchService, criteria)
        {
        }

        public override IEnumerable<CheckError> Check(TranslationUnitView view)
        {
            // Terms without forbidden translations are filtered out before any variation lookup or
            // search is done.
            var targetTerminology = view.TermRanges.Where(x => x.Term.Normalized.ForbiddenTranslations.Any());
            foreach (var terminology in targetTerminology)
            {
                var targetLanguage = view.TranslationUnit.Languages.Target;              
                    // Variations follow the target case-sensitivity flag, so a case-insensitive
                    // target setting yields variations matched without regard to case.
                    var forbiddenVariations = _wordFormsService.GetNormalizedVariations(
                        terminology.Term.Normalized.ForbiddenTranslations, targetLanguage, _isTargetCaseSensitive).ToList();

                var ranges = new List<SegmentRange>();
                foreach (var forbiddenVariation in forbiddenVariations)
                {
                    // The WholeWords target setting chooses between the tokenized whole-word
                    // search and the view's own range search.
                    var forbiddenRanges = _criteria.Settings.TargetSettings.WholeWords.Value
                        ? _tokenizedSearchService.FindText(view.TargetView, forbiddenVariation, true)
                        : view.TargetView.GetRanges(forbiddenVariation, false, true, true);

                    ranges.AddRange(forbiddenRanges);
                }

                // One error carries every hit of every variation together with the term's source
                // ranges and origin; a term with no hits produces no error.
                if (ranges.Count != 0)
                {
                    yield return CheckErrorFactory.CreateTerminology(ErrorKind.Terminology.ForbiddenTranslationFound,
                        view.TranslationUnit, terminology.Ranges, ranges, terminology.Term.Origin);
                }
            }
        }
    }
}
