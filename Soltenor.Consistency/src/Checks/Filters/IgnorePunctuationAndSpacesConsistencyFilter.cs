/*
 * Strips every punctuation or whitespace character that the shared pattern matches from editable
 * elements, so units that differ only in punctuation or spacing compare equal.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnorePunctuationAndSpacesConsistencyFilter : IConsistencyFilter
    {
        public void Apply(List<SegmentElement> elements)
        {
            foreach (var element in elements.Where(x => x.CanChangeText))
            {
                element.ChangeText(RegexUtils.Characters.PunctuationsOrSpaces.Replace(element.Text, string.Empty));
            }
        } 
    }
}
