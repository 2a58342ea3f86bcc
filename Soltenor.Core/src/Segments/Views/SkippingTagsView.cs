/*
 * Base for views that substitute every TagSegmentElement. A tag without a value shows the
 * subclass's placeholder, and a value tag shows a value chosen by the tag value type.
 */
using System.Collections.Generic;
using System.Globalization;
using Soltenor.Core.Segments.Enums;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Views
{
    internal abstract class SkippingTagsView : SegmentView
    {
        protected abstract string GetSkippingTagValue();

        protected SkippingTagsView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive, TagValueType tagValueType)
            : base(elements, culture, segmentLanguage, caseSensitive, tagValueType)
        {
        }

        #region Overrides

        protected override bool IsSkippingElement(SegmentElement element)
        {
            return element is TagSegmentElement;
        }

        protected override string GetSkippingElementView(SegmentElement element)
        {
            var valueTag = element as ValueTagSegmentElement;
            if (valueTag == null)
            {
                return GetSkippingTagValue();
            }

            // AlternativeValue falls back to the placeholder when the tag has none. MainValue and
            // any other type use Value, and a null there becomes empty text in the base view.
            switch (_tagValueType)
            {
                case TagValueType.MainValue:
                    return valueTag.Value;
                case TagValueType.AlternativeValue:
                    return valueTag.AlternativeValue ?? GetSkippingTagValue();
                default:
                    return valueTag.Value;
            }
        }

        #endregion
    }
}
