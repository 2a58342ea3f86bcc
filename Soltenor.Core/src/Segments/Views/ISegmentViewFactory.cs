using System;
using System.Globalization;
using Soltenor.Core.Segments.Enums;

namespace Soltenor.Core.Segments.Views
{
    /// <summary>
    /// The text views of one segment; each view is built on first use and kept.
    /// </summary>
    public interface ISegmentViewFactory : IDisposable
    {
        ISegmentView OmitTags { get; }
        ISegmentView PreserveTags { get; }
        ISegmentView Original { get; }
        ISegmentView SpaceTags { get; }
        ISegmentView AlternativeSpaceTags { get; }
        ISegmentView OmitTagsCleanLocks { get; }
        ISegmentView OmitTagsAndLocks { get; }
        ISegmentView OriginalSkipLocks { get; }
        ISegmentView GetView(ViewType viewType, CultureInfo culture, bool caseSensitive, TagValueType tagValueType = TagValueType.MainValue);
        void ClearViewCache();
    }
}
