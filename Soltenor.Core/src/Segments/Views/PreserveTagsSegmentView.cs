/*
 * Tag-skipping view that shows a tag without a value as one marker character and a value tag as
 * its main value.
 */
using System.Collections.Generic;
using System.Globalization;
using Soltenor.Core.Segments.Enums;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Views
{
    internal class PreserveTagsSegmentView : SkippingTagsView
    {
        /// <summary>
        /// Same character as the tag marker in SmartConsistencyFixer.
        /// </summary>
        public static readonly string TagPreserveValue = "\uFDD0";

        public PreserveTagsSegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive)
            : base(elements, culture, segmentLanguage, caseSensitive, TagValueType.MainValue)
        {
        }

        protected override string GetSkippingTagValue()
        {
            return TagPreserveValue;
        }
    }
}
