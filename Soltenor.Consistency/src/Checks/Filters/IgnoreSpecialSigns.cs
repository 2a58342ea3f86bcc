/*
 * Deletes every character from a caller-given set out of each editable element's text before
 * comparison.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Consistency.Checks.Filters
{
    internal class IgnoreSpecialSigns : IConsistencyFilter
    {
        /// <summary>
        /// Built once from the constructor's value and reused for every element of every unit the
        /// filter sees.
        /// </summary>
        private Regex _regex;
        public IgnoreSpecialSigns(string value) 
        {
            _regex = RegexUtils.Characters.AnyCharacterFromRange(value);
        }
        
        public void Apply(List<SegmentElement> elements)
        {
            foreach (var element in elements.Where(x => x.CanChangeText))
            {
                element.ChangeText(_regex.Replace(element.Text, string.Empty));
            }
        }
    }
}
