/*
 * Rewrites each editable element's text as its tokens turned to singular form, so singular and
 * plural wordings compare equal.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Core.Services;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnorePluralFormConsistencyFilter : IConsistencyFilter
    {
        private readonly ITokenizationService _tokenizationService;
        public IgnorePluralFormConsistencyFilter(ITokenizationService tokenizationService)
        {
            _tokenizationService = tokenizationService;
        }

        public void Apply(List<SegmentElement> elements) 
        {
            foreach (var element in elements.Where(x => x.CanChangeText))
            {
                // Tokenized with no resolved language; the singular tokens are joined with no
                // separator, giving text meant only for comparison, not for display.
                var singulars = _tokenizationService.Tokenize(Language.Unresolved, element.Text, false)
                    .Select(x => x.Text.ToSingularize());
                element.ChangeText(singulars.ToDelimitedString(string.Empty));
            }
        }
    }
}
