/*
 * For every term that has correct translations, finds the source occurrences of the source term
 * wrapped in tags. It also finds the tag-wrapped target occurrences of every normalized
 * correct-translation variation. A source occurrence is an error when no target occurrence sits in
 * the same tag. Matching runs on the original views, where tags are still present, and one error
 * is yielded per term with any such occurrence.
 */
using System.Linq;
using System.Collections.Generic;

using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Utilities;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Regexes;
using Soltenor.Terminology.Domain;
using Soltenor.Terminology.Domain.Terms;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.TranslationUnits;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Terminology.Checks.Checkers.Interfaces;

namespace Soltenor.Terminology.Checks.Checkers.Implementations.TermInTags
{
    internal class TermShouldBeInSameTagsChecker : BaseTerminologyChecker
    {
        public TermShouldBeInSameTagsChecker(
            IWordFormsService wordFormsService,
            IWordFinder wordFinder,
            ITokenizedSearchService tokenizedSearchService,
            TerminologyCheckCriteria criteria)
            : base(wordFormsService, wordFinder, tokenizedSearchService, criteria) { }

        public override IEnumerable<CheckError> Check(TranslationUnitView view)
        {
            IEnumerable<TermView> views = view.TermRanges.Select(x => x.Term).Where(x => x.Normalized.CorrectTranslations.Any());

            foreach (TermView termView in views)
            {
                var regexForFindInSource = RegexUtils.Tags.GetWordWrapInTagsRegex(termView.Normalized.SourceTerm);

                var originalSourceRanges = _wordFinder
                    .FindWordInTagsRanges(view.OriginalSourceView, regexForFindInSource)
                    .ToList();

                var wordVariations = _wordFormsService.GetNormalizedVariations(termView.Normalized.CorrectTranslations, view.TranslationUnit.Languages.Target, _isTargetCaseSensitive);

                // Hits from every variation are flattened into one list, so a match in any
                // variation counts.
                List<WordInTagsRange> targetRanges = wordVariations
                        .Select(x=> _wordFinder
                            .FindWordInTagsRanges(view.OriginalTargetView, RegexUtils.Tags.GetWordWrapInTagsRegex(x)).ToList())
                        .SelectMany(x=>x)
                        .ToList();

                // Example: the term is in tag A in the source, but the target has it only in tag
                // B, so the source range is reported.
                List<SegmentRange> errorRanges = originalSourceRanges
                    .Where(tagRange => !targetRanges.Any() || targetRanges.All(x=>x.Tag != tagRange.Tag))
                    .Select(tagRange => tagRange.Range)
                    .ToList();

                if (errorRanges.Any())
                {
                    // The error carries the unmatched source ranges and all tag-wrapped target
                    // ranges for this term.
                    yield return CheckErrorFactory.CreateTerminology(
                        ErrorKind.Terminology.TermShouldBeInSameTags,
                        view.TranslationUnit,
                        errorRanges,
                        targetRanges.Select(x=>x.Range).ToList(),
                        termView.Origin);
                }
            }
        }
    }
}
