/*
 * Takes a changed segment view and its language, and returns either its differences as
 * ViewDifferences or the list of ranges to highlight as changed.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Differs
{
    public interface ISegmentViewDiffer
    {
        ViewDifferences GetDifferences(ISegmentView changedView, Language changedViewLanguage);
        List<SegmentRange> GetChangedHighlighting(ISegmentView changedView, Language changedViewLanguage);
    }
}
