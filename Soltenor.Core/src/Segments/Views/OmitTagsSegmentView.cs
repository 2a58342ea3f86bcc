/*
 * Provides segment views that differ in how they render elements they treat as skipped, meaning
 * tags and locked content. OmitTagsSegmentView renders skipped tags as nothing. For a locked value
 * tag it shows the value with markup removed. Its subclasses change only locked content: one drops
 * it entirely, the other shows the text extracted from the lock. OriginalSkipLocksSegmentView
 * skips just locked content, and OriginalSegmentView skips nothing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Soltenor.Core.Segments.Enums;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Views
{
    internal class OmitTagsSegmentView : SkippingTagsView
    {
        /// <summary>
        /// Removes every angle-bracket run: "a&lt;b&gt;x&lt;/b&gt;" becomes "ax".
        /// </summary>
        private static readonly Regex TagStripRegex = new Regex("<[^>]+>", RegexOptions.Compiled);
       

        public OmitTagsSegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive)
            : base(elements, culture, segmentLanguage, caseSensitive, TagValueType.MainValue) { }

        /// <summary>
        /// Tags contribute no characters to this view.
        /// </summary>
        protected override string GetSkippingTagValue()
        {
            return string.Empty;
        }

        protected override string GetSkippingElementView(SegmentElement element)
        {
            if (element.IsLockedContent())
            {
                // Locked content that is not a value tag, or has no value, falls through to the
                // base rendering.
                var valueTag = element as ValueTagSegmentElement;
                if (valueTag != null && valueTag.Value !=null)
                {
                    return TagStripRegex.Replace(valueTag.Value, string.Empty);
                }
            }
           
            return base.GetSkippingElementView(element);
        }
    }

    internal class OmitTagsAndLocksSegmentView : OmitTagsSegmentView
    {
        public OmitTagsAndLocksSegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive)
            : base(elements, culture, segmentLanguage, caseSensitive) { }

        protected override string GetSkippingElementView(SegmentElement element)
        {
            if (element.IsLockedContent())
            {
                // Locks disappear the same way tags do, because GetSkippingTagValue returns an
                // empty string here.
                return GetSkippingTagValue();
            }
            return base.GetSkippingElementView(element);
        }
    }

    internal class OmitTagsCleanLocksSegmentView : OmitTagsSegmentView
    {
        public OmitTagsCleanLocksSegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive)
            : base(elements, culture, segmentLanguage, caseSensitive) { }

        protected override string GetSkippingElementView(SegmentElement element)
        {
            if (element.IsLockedContent())
            {
                // The lock's text is extracted from its long-form markup instead of being dropped.
                return SegmentElementFactory.ExtractLockText(element.GetText(Domain.Enums.TagMode.Long));              
            }
            return base.GetSkippingElementView(element);
        }
    }

    internal class OriginalSkipLocksSegmentView : SegmentView
    {
        public OriginalSkipLocksSegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive)
            : base(elements, culture, segmentLanguage, caseSensitive, TagValueType.MainValue) { }

        /// <summary>
        /// Only locked content is skipped, and it renders as empty. Tags and text render the normal
        /// way.
        /// </summary>
        protected override bool IsSkippingElement(SegmentElement element)
        {
            return element.IsLockedContent();
        }

        protected override string GetSkippingElementView(SegmentElement element)
        {
            return string.Empty;
        }
    }

    internal class OriginalSegmentView : SegmentView
    {
        public OriginalSegmentView(List<SegmentElement> elements, CultureInfo culture, Language segmentLanguage, bool caseSensitive)
            : base(elements, culture, segmentLanguage, caseSensitive, TagValueType.MainValue) { }

        protected override string GetSkippingElementView(SegmentElement element)
        {
            // Never reached while IsSkippingElement returns false for every element.
            throw new System.NotSupportedException();
        }

        protected override bool IsSkippingElement(SegmentElement element)
        {
            return false;
        }
    }
}
