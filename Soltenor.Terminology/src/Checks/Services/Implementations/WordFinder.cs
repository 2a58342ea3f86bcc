/*
 * Locates text in a segment view. FindRanges passes the word search to the view.
 * FindWordInTagsRanges turns each regex match over the view's text into a range labelled with the
 * match's first capture group.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain;
using Soltenor.Terminology.Domain.Terms;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Services.Implementations
{
    [Export(typeof(IWordFinder))]
    class WordFinder : IWordFinder
    {
        public IEnumerable<SegmentRange> FindRanges(ISegmentView view, string word, bool onWordBounds)
        {          
            return view.GetRanges(word, onWordBounds, true, false);
        }

        public IEnumerable<WordInTagsRange> FindWordInTagsRanges(ISegmentView view, Regex regex)
        {
            // The tag is the text of capture group 1, while the range covers the whole match, not
            // just the group.
            return regex.Matches(view.Text)
                .OfType<Match>()
                .Select(m => new { match = m, tag = m.Groups[1].Value })
                .Select(e => new WordInTagsRange(e.tag, view.GetRange(e.match.Index, e.match.Length)));
        }
    }
}
