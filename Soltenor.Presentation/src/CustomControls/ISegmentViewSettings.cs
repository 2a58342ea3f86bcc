/*
 * Read-only segment display settings with two change events: SettingsChanged for the whole set and
 * a separate ShowCommentsChanged for comment visibility.
 */
using System;
using System.Windows.Media;
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Presentation.CustomControls
{
    public interface ISegmentViewSettings
    {
        TagMode TagMode { get; }

        bool ShowHiddenFormatting { get; }

        Color HiddenSymbolsColor { get; }

        bool ShowComments { get; }

        string SegmentFontFamily { get; }

        double SegmentFontSize { get; }

        bool WrapText { get; }

        event EventHandler SettingsChanged;

        event EventHandler ShowCommentsChanged;
    }
}
