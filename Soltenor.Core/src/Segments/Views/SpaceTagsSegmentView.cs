/*
 * Tag-skipping view that shows each tag without a value as a single space, so the text on either
 * side stays separated in the view; value tags follow the given value type.
 */
using System.Collections.Generic;
using System.Globalization;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Views
{
    internal class SpaceTagsSegmentView : SkippingTagsView
    {
        private const string TagPreserveValue = " ";

        public SpaceTagsSegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive, Enums.TagValueType tagValueType)
            : base(elements, culture, segmentLanguage, caseSensitive, tagValueType)
        {
        }

        protected override string GetSkippingTagValue()
        {
            return TagPreserveValue;
        }
    }
}
