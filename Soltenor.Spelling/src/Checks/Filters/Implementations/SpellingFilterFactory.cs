/*
 * MEF-exported factory that builds the ordered filter chain for a check from the options. The
 * regex and non-letter filters are always included, and each other filter is added when its option
 * is set. At most one of the two uppercase filters is added, chosen by
 * IgnoreUpperCaseIfFoundInSource.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Spelling.Checks.Filters.Interfaces;
using Soltenor.Spelling.Domain;

namespace Soltenor.Spelling.Checks.Filters.Implementations
{
    [Export(typeof(ISpellingFilterFactory))]
    internal class SpellingFilterFactory : ISpellingFilterFactory
    {
        public IEnumerable<ISpellingFilter> GetFilters(SpellingOptions options)
        {
            yield return new PredefinedRegexSpellingFilter();
            yield return new NonLetterWordsFilter();

            if (options.IgnoreOneLetterWords)
            {
                yield return new OneLetterWordSpellingFilter();
            }

            if (options.IgnoreWithNumbers)
            {
                yield return new WordWithDigitsSpellingFilter();
            }

            if (options.IgnoreMixedCase)
            {
                yield return new MixedCaseWordsSpellingFilter();
            }

            // Runs only when uppercase words should be ignored unconditionally. If
            // IgnoreUpperCaseIfFoundInSource is also set, the source-matching variant at the end
            // is used instead.
            if (options.IgnoreUpperCase && !options.IgnoreUpperCaseIfFoundInSource)
            {
                yield return new UppercaseWordsSpellingFilter();
            }

            // The && stops evaluation first, so Untranslatables is only read when
            // IgnoreUntranslatables is set, and an empty list adds no filter.
            if (options.IgnoreUntranslatables && options.Untranslatables.Any())
            {
                yield return new UntranslatableWordsSpellingFilter(options.Untranslatables);
            }

            if (options.IgnoreIfFoundInSource)
            {
                yield return new WordFoundedInSourceSpellingFilter();
            }

            // With both flags set, only uppercase words that also appear in the source are
            // dropped. "NASA" stays unless the source contains "NASA".
            if (options.IgnoreUpperCase && options.IgnoreUpperCaseIfFoundInSource)
            {
                yield return new UppercaseWordsFoundedInSource();
            }
        }
    }
}
