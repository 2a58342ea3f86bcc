using DevExpress.Mvvm.Native;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Presentation.CustomControls;
using Soltenor.Presentation.CustomControls.UiBuilders;
using Soltenor.Utilities;
using Soltenor.Utilities.Texts;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// Lightweight presenter for SegmentViewer that renders segments using native 
    /// TextBlock and Inline elements instead of the heavyweight SegmentElementBox controls.
    /// </summary>
    public class SegmentViewerPresenter : SegmentPresenter
    {
        private readonly ISegmentViewer _viewer;

        // Arrow placeholder
        // Format: WordJoiner + EnSpace + WordJoiner (safe, shouldn't appear in text)
        private static readonly string ArrowPlaceholder = "\u2060\u2004\u2060";

        // Invisible formatting characters used in native TextBlock path
        private const char EnSpace = '\u2004'; // 6pt space - visual padding for tags
        private const char WordJoiner = '\u2060'; // Word joiner - zero-width break control
        private const char NarrowNbsp = '\u202F'; // Narrow no-break space - visible padding

        private const char Nbsp = '\u00A0';
        private const char NonBreakingHyphen = '\u2011';

        // Shared brushes for tags (frozen and initialized once for better performance)
        private static Brush TagBackground;
        private static Brush InvalidTagBackground;
        private static Brush HighlightedBackground;

        private static Brush TagForeground;
        private static bool _brushesInitialized = false;

        // Rendered state tracking
        private TextBlock _textBlock;
        private SegmentViewModel _renderedSegment;
        private int _renderedSettingsHash;
        private int _renderedContentVersion;

        private static FontFamily _defaultFontFamily;

        // Cache of fully-built TextBlocks per segment, keyed by ViewSettings hash
        private sealed class CachedView
        {
            public TextBlock TextBlock;
            public int SettingsHash;
            public int ContentVersion;
        }

        // ConditionalWeakTable respects reference equality for SegmentViewModel keys,
        // matching Dictionary semantics without needing GetHashCode/Equals overrides.
        // Entries are collected automatically when the key segment is GC'd.
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<SegmentViewModel, CachedView> _viewCache =
            new System.Runtime.CompilerServices.ConditionalWeakTable<SegmentViewModel, CachedView>();

        public SegmentViewerPresenter(ISegmentViewer control, IUiBuilder uiBuilder) : base(control, uiBuilder)
        {
            _viewer = control;
        }

        #region Abstract Method Implementations

        public override void ClearSegmentView()
        {
            // Cache the current TextBlock before clearing
            if (_textBlock != null && _renderedSegment != null)
            {
                // ConditionalWeakTable.Add throws when the key already exists, so the old entry is
                // removed first. The block being cleared is stored so redisplaying this segment
                // with the same settings and content version can reuse it.
                _viewCache.Remove(_renderedSegment);
                _viewCache.Add(_renderedSegment, new CachedView
                {
                    TextBlock = _textBlock,
                    SettingsHash = _renderedSettingsHash,
                    ContentVersion = _renderedContentVersion
                });
            }

            _control.ClearContent();
            _textBlock = null;
            _renderedSegment = null;
        }

        static void EnsureBrushesInitialized()
        {
            if (_brushesInitialized)
                return;

            // FindResource throws if a key is missing, and the flag below then stays false, so the
            // lookup is tried again on the next render. The brushes are read once per process, so
            // later changes to these resources are not seen.
            TagBackground = (Brush)Application.Current.FindResource("TagBackground");
            InvalidTagBackground = (Brush)Application.Current.FindResource("InvalidTagBackground");
            HighlightedBackground = (Brush)Application.Current.FindResource("SegmentHighlighted");
            TagForeground = (Brush)Application.Current.FindResource("TagForeground");

            // Freeze brushes for better rendering performance (they're static and never change)
            if (TagBackground.CanFreeze) TagBackground.Freeze();
            if (InvalidTagBackground.CanFreeze) InvalidTagBackground.Freeze();
            if (HighlightedBackground.CanFreeze) HighlightedBackground.Freeze();
            if (TagForeground.CanFreeze) TagForeground.Freeze();

            // Set only after every lookup and freeze has succeeded.
            _brushesInitialized = true;
        }

        public static FontFamily GetDefaultFontFamily()
        {
            if (_defaultFontFamily != null)
                return _defaultFontFamily;

            // Use HashSet for O(1) lookup instead of O(n) LINQ Any()
            var availableFonts = new HashSet<string>(
                Fonts.SystemFontFamilies.Select(f => f.Source),
                StringComparer.OrdinalIgnoreCase);

            // Chosen once per process and then reused. Preference order is Arial Unicode MS, then
            // Segoe UI, then the system message font.
            _defaultFontFamily = availableFonts.Contains("Arial Unicode MS") ? new FontFamily("Arial Unicode MS") :
                                 availableFonts.Contains("Segoe UI") ? new FontFamily("Segoe UI") : SystemFonts.MessageFontFamily;

            return _defaultFontFamily;
        }

        /// <summary>
        /// Removes the cached view of the given segment so the next render rebuilds it.
        /// </summary>
        public static void InvalidateCache(SegmentViewModel segment)
        {
            if (segment != null)
                _viewCache.Remove(segment);
        }

        /// <summary>
        /// Immutable snapshot of the settings that influence how a segment is rendered.
        /// Used to compute a cache key so a TextBlock built with one set of settings
        /// can be reused later (e.g. when the user toggles a setting and toggles back).
        /// </summary>
        public struct ViewSettings
        {
            public double FontSize;
            public string FontFamily;
            public bool WrapText;
            public bool ShowHiddenFormatting;
            public System.Windows.Media.Color HiddenSymbolsColor;
            public TagMode TagMode;

            /// <summary>
            /// Keep in step with ComputeSettingsHash. Equal hashes count as equal settings, so two
            /// settings sets that collide would reuse each other's TextBlock.
            /// </summary>
            public int GetHash()
            {
                // The multiply-and-add is expected to overflow and wrap; unchecked stops a checked
                // build from throwing.
                unchecked
                {
                    int hash = 17;
                    // 14.0 matches the fallback size in BuildTextBlock, so a size of 0 and a size
                    // of 14 share one cache entry.
                    hash = hash * 31 + (FontSize > 0 ? FontSize : 14.0).GetHashCode();
                    hash = hash * 31 + (FontFamily ?? string.Empty).GetHashCode();
                    hash = hash * 31 + WrapText.GetHashCode();
                    hash = hash * 31 + ShowHiddenFormatting.GetHashCode();
                    // The colour only affects output while hidden symbols are drawn, so changing
                    // it with them off keeps the cached view valid.
                    if (ShowHiddenFormatting)
                        hash = hash * 31 + HiddenSymbolsColor.GetHashCode();
                    hash = hash * 31 + TagMode.GetHashCode();

                    return hash;
                }
            }
        }

        /// <summary>
        /// Builds a TextBlock for the given segment using the provided settings and
        /// stores it in the per-segment cache, making subsequent renders near-instant.
        /// </summary>
        public static void PreBuildView(SegmentViewModel segment, ViewSettings settings)
        {
            if (segment == null)
                return;

            int hash = settings.GetHash();
            int version = segment.Segment.ContentVersion;

            CachedView existing;
            // A stored view is kept only while both the settings hash and the segment's
            // ContentVersion match. An edit to the segment changes the version and forces a
            // rebuild.
            if (_viewCache.TryGetValue(segment, out existing) &&
                existing.SettingsHash == hash &&
                existing.ContentVersion == version)
            {
                return;
            }

            EnsureBrushesInitialized();

            // A block built here has no parent yet, so CreateView can take it directly.
            var textBlock = BuildTextBlock(segment, settings);

            // ConditionalWeakTable doesn't support replacing; remove then re-add
            _viewCache.Remove(segment);
            _viewCache.Add(segment, new CachedView
            {
                TextBlock = textBlock,
                SettingsHash = hash,
                ContentVersion = version
            });
        }

        protected override void CreateView()
        {
            EnsureBrushesInitialized();

            var viewModel = _control.SegmentView;
            if (viewModel == null)
                return;

            // This hash must equal ViewSettings.GetHash for the same settings, or views stored by
            // PreBuildView never match here. Both must combine the same fields in the same order,
            // with the same 14.0 default and the same colour rule.
            int currentSettingsHash = ComputeSettingsHash();
            int currentContentVersion = viewModel.Segment.ContentVersion;

            CachedView cached;
            if (_viewCache.TryGetValue(viewModel, out cached) &&
                cached.SettingsHash == currentSettingsHash &&
                cached.ContentVersion == currentContentVersion &&
                cached.TextBlock.Parent == null)
            {
                // Cache hit — reuse the previously built TextBlock
                _textBlock = cached.TextBlock;
                _renderedSegment = viewModel;
                _renderedSettingsHash = currentSettingsHash;
                _renderedContentVersion = currentContentVersion;

                var cachedIsRightToLeft = viewModel.SegmentLanguage.Culture.TextInfo.IsRightToLeft;
                // The viewer's direction has to be set on a cache hit as well, because the cached
                // block does not carry it to its host.
                _viewer.FlowDirection = cachedIsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                _viewer.AddUiElement(_textBlock);
                return;
            }

            // Cache miss — build from scratch
            var settings = new ViewSettings
            {
                FontSize = _control.SegmentFontSize,
                FontFamily = _control.SegmentFontFamily,
                WrapText = _control.WrapText,
                ShowHiddenFormatting = _control.ShowHiddenFormatting,
                HiddenSymbolsColor = _control.HiddenSymbolsColor,
                TagMode = (TagMode)_uiBuilder.TagMode
            };

            bool isRightToLeft = viewModel.SegmentLanguage.Culture.TextInfo.IsRightToLeft;
            _viewer.FlowDirection = isRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            _textBlock = BuildTextBlock(viewModel, settings);
            _renderedSegment = viewModel;
            _renderedSettingsHash = currentSettingsHash;
            _renderedContentVersion = currentContentVersion;

            _viewer.AddUiElement(_textBlock);

            // Store in cache for future renders
            _viewCache.Remove(viewModel);
            _viewCache.Add(viewModel, new CachedView
            {
                TextBlock = _textBlock,
                SettingsHash = currentSettingsHash,
                ContentVersion = currentContentVersion
            });
        }

        #endregion

        #region Settings Hash

        /// <summary>
        /// Computes a hash of all settings that affect how a segment is rendered.
        /// If this hash changes, we must rebuild the TextBlock.
        /// </summary>
        private int ComputeSettingsHash()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (_control.SegmentFontSize > 0 ? _control.SegmentFontSize : 14.0).GetHashCode();
                hash = hash * 31 + (_control.SegmentFontFamily ?? string.Empty).GetHashCode();
                hash = hash * 31 + _control.WrapText.GetHashCode();
                hash = hash * 31 + _control.ShowHiddenFormatting.GetHashCode();
                if (_control.ShowHiddenFormatting)
                    hash = hash * 31 + _control.HiddenSymbolsColor.GetHashCode();
                hash = hash * 31 + _uiBuilder.TagMode.GetHashCode();
                return hash;
            }
        }

        #endregion

        #region TextBlock Building

        /// <summary>
        /// Builds a TextBlock from the segment using native WPF inline elements.
        /// </summary>
        static TextBlock BuildTextBlock(SegmentViewModel segment, ViewSettings settings)
        {
            var tagMode = settings.TagMode;
            var elements = segment.Segment.GetAllElements();
            bool isRightToLeft = segment.SegmentLanguage.Culture.TextInfo.IsRightToLeft;

            var textBlock = new TextBlock
            {
                TextWrapping = settings.WrapText ? TextWrapping.Wrap : TextWrapping.NoWrap,
                FontSize = settings.FontSize > 0 ? settings.FontSize : 14.0,
                FontFamily = string.IsNullOrEmpty(settings.FontFamily) ? GetDefaultFontFamily() : new FontFamily(settings.FontFamily),
                FlowDirection = isRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight
            };

            // Pre-compute invalid tag set for O(1) lookup per tag
            var invalidTagIndexes = segment.InvalidStartEndTagIndexes;

            // Cache hidden formatting brush to avoid allocation per text chunk
            Brush hiddenBrush = null;
            if (settings.ShowHiddenFormatting)
            {
                // Frozen and shared by every hidden-symbol run of this one build. It stays null
                // when hidden formatting is off, and that path never uses it.
                hiddenBrush = new SolidColorBrush(settings.HiddenSymbolsColor);
                hiddenBrush.Freeze();
            }

            bool breakRendering = false;
            // Only Begin and End tags advance this counter, so other tag kinds never shift the
            // indexes looked up in InvalidStartEndTagIndexes.
            int tagDisplayIndex = 0; // Start/end tag counter (Begin + End), matching invalid tag indexing
            foreach (var element in elements)
            {
                // Set when wrapping is off and a line break was reached; everything after it in
                // the segment, tags included, is left out.
                if (breakRendering)
                    break;
                var text = element.GetText(tagMode);
                var highlights = segment.GetHighlights(element, tagMode);

                // Handle tag elements
                if (element is TagSegmentElement tagElement)
                {
                    bool isFullyHighlighted = IsFullyHighlighted(text, highlights);
                    // Produces "(id) long text", or just the long text when there is no Id.
                    string tooltip = (string.IsNullOrEmpty(tagElement.Id) ? "" : "(" + tagElement.Id + ") ") + tagElement.LongText;

                    bool isInvalid = false;
                    if (tagElement.Kind == TagKind.Start || tagElement.Kind == TagKind.End)
                    {
                        isInvalid = invalidTagIndexes.Contains(tagDisplayIndex);
                        tagDisplayIndex++;
                    }

                    AddTagHyperlink(textBlock, tagElement.Kind, text, tooltip, isInvalid, isFullyHighlighted, isRightToLeft, textBlock.FontSize);
                    continue;
                }

                // Text element - process highlights in pre-sorted order
                int runPos = 0;
                // Highlights must be in ascending order by Start, with End inclusive. With Start 2
                // and Length 3, End is 4, the gap 0..1 is drawn plain and the next gap starts at
                // 5. A highlight past the end of the text makes Substring throw.
                foreach (var highlight in highlights)
                {
                    if (highlight.Start > runPos)
                    {
                        breakRendering = AddTextChunk(textBlock, text.Substring(runPos, highlight.Start - runPos), false, hiddenBrush, settings.ShowHiddenFormatting, settings.WrapText);
                        if (breakRendering)
                            break;
                    }

                    breakRendering = AddTextChunk(textBlock, text.Substring(highlight.Start, highlight.Length), true, hiddenBrush, settings.ShowHiddenFormatting, settings.WrapText);
                    if (breakRendering)
                        break;

                    runPos = highlight.End + 1;
                }

                if (!breakRendering && runPos < text.Length)
                    breakRendering = AddTextChunk(textBlock, text.Substring(runPos), false, hiddenBrush, settings.ShowHiddenFormatting, settings.WrapText);
            }

            return textBlock;
        }

        /// <summary>
        /// Adds a tag as a hyperlink with drawn arrow-shaped background.
        ///
        /// Direction-aware arrow conventions:
        /// - LTR: starting-tag arrows POINT RIGHT; ending-tag arrows POINT LEFT.
        /// - RTL: starting-tag arrows POINT LEFT; ending-tag arrows POINT RIGHT.
        /// - Other tags: caps on both sides of the text body.
        /// </summary>
        static void AddTagHyperlink(TextBlock textBlock, TagKind kind, string displayText, string tooltip, bool isInvalid, bool isHighlighted, bool isRightToLeft, double fontSize)
        {
            // The hyperlink is forced left-to-right below, so its left and right pieces stay on
            // those physical sides. In right-to-left text the direction each arrow points has to
            // be swapped here.
            bool isPointRight = isRightToLeft ? kind == TagKind.End : kind == TagKind.Start;
            bool isPointLeft = isRightToLeft ? kind == TagKind.Start : kind == TagKind.End;

            // Middle Run: optical padding (narrow NBSP on each side of text).
            var sb = new StringBuilder();
            // The body is never empty. An empty InlineEmpty tag gets an en space and any other
            // empty tag a narrow no-break space, so the body brush always has some width to paint.
            if (!string.IsNullOrEmpty(displayText))
            {
                sb.Append(NarrowNbsp);
                sb.Append(MakeNonBreaking(displayText));
                sb.Append(NarrowNbsp);
            }
            else if (kind == TagKind.Standalone)
            {
                sb.Append(EnSpace);
            }
            else
            {
                sb.Append(NarrowNbsp);
            }

            var hyperlink = new Hyperlink
            {
                TextDecorations = null,
                Foreground = TagForeground,
                Cursor = Cursors.Arrow,
                Focusable = false,
                IsEnabled = false,
                FlowDirection = FlowDirection.LeftToRight
            };

            // Left placeholder Run: EnSpace + word joiner
            DrawingBrush leftArrowBrush = isPointLeft ? TagArrowBrushes.GetLeftArrow(isInvalid, isHighlighted, fontSize) : TagArrowBrushes.GetLeftCap(isInvalid, isHighlighted, fontSize);
            // The word joiner forbids a line break between the cap and the body, so an arrow is
            // never left alone at a line end.
            hyperlink.Inlines.Add(new Run(EnSpace + "\u2060") { Background = leftArrowBrush });

            // Middle Run: the actual tag text
            hyperlink.Inlines.Add(new Run(sb.ToString()) { Background = TagArrowBrushes.GetBody(isInvalid, isHighlighted, fontSize) });

            // Right placeholder Run: word joiner + EnSpace
            DrawingBrush rightArrowBrush = isPointRight ? TagArrowBrushes.GetRightArrow(isInvalid, isHighlighted, fontSize) : TagArrowBrushes.GetRightCap(isInvalid, isHighlighted, fontSize);
            hyperlink.Inlines.Add(new Run("\u2060" + EnSpace) { Background = rightArrowBrush });

            // Show tooltip even when disabled
            if (!string.IsNullOrEmpty(tooltip))
            {
                // A disabled element shows no tooltip by default; the hyperlink is disabled so it
                // cannot be clicked or focused.
                ToolTipService.SetShowOnDisabled(hyperlink, true);
                hyperlink.ToolTip = tooltip;
            }

            textBlock.Inlines.Add(hyperlink);
        }

        /// <summary>
        /// Replaces regular spaces, hyphens and slashes with non-breaking / non-wrapping equivalents
        /// inside a tag's display text. Tags sit visually stacked on the line, so breaking inside
        /// a filename, path, URL or number+unit forces the reader to chase continuations with the eye.
        /// Non-breaking keeps each tag cohesive even at the cost of extending the line.
        /// </summary>
        static string MakeNonBreaking(string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                switch (c)
                {
                    // CR is dropped so a CR LF pair becomes a single no-break space, not two.
                    case '\r': continue; // drop CR
                    case '\u00AD': continue; // soft hyphen (invisible hint, strip it)
                    case '\t': sb.Append(Nbsp); continue;
                    case '\n':
                    case '\v':
                    case '\f':
                    case '\u0085':
                    case '\u200B':
                    case '\u2028':
                    case '\u2029':
                    case ' ':
                    case '\u1680':
                    case '\u2000':
                    case '\u2001':
                    case '\u2002':
                    case '\u2003':
                    case '\u2004':
                    case '\u2005':
                    case '\u2006':
                    case '\u2008':
                    case '\u2009':
                    case '\u200A':
                    case '\u205F':
                    case '\u3000': sb.Append(Nbsp); continue;
                    case '-':
                    case '‐': sb.Append(NonBreakingHyphen); continue;
                    // A word joiner after each slash removes the break opportunity after it. For
                    // example "a b-c/d" becomes a, no-break space, b, non-breaking hyphen, c,
                    // slash, word joiner, d.
                    case '/': sb.Append(c); sb.Append(WordJoiner); continue;
                    default: sb.Append(c); continue;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds a chunk of text, optionally highlighted.
        /// Returns true when rendering must stop at a line break (no wrapping).
        /// </summary>
        static bool AddTextChunk(TextBlock textBlock, string text, bool isHighlighted, Brush hiddenForeground, bool showHiddenFormatting, bool wrapText)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            Brush highlightBrush = isHighlighted ? HighlightedBackground : null;

            if (!showHiddenFormatting)
            {
                if (wrapText)
                {
                    AddTextWithLineBreaks(textBlock, text, highlightBrush);
                    return false;
                }

                // With no wrapping, only the text before the first CR or LF is shown, and
                // returning true stops the rest of the segment.
                var lineBreakIndex = FindLineBreakIndex(text);
                if (lineBreakIndex >= 0)
                {
                    var beforeText = text.Substring(0, lineBreakIndex);
                    if (!string.IsNullOrEmpty(beforeText))
                        AddStyledRun(textBlock, beforeText, highlightBrush, null);
                    return true;
                }

                AddStyledRun(textBlock, text, highlightBrush, null);
                return false;
            }

            // showHiddenFormatting == true: per-char loop for linebreak and hidden space handling
            var currentRun = new StringBuilder();

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];

                if (ch == '\r' || ch == '\n')
                {
                    if (currentRun.Length > 0)
                    {
                        AddStyledRun(textBlock, currentRun.ToString(), highlightBrush, null);
                        currentRun.Clear();
                    }

                    var lbSymbol = Soltenor.Utilities.Texts.HiddenFormattingSymbolsUtility.GetOverlaySymbol(ch);
                    if (lbSymbol != null)
                        AddStyledRun(textBlock, lbSymbol, highlightBrush, hiddenForeground);

                    // With wrapping off, rendering stops after the first break symbol. For CR LF
                    // only the CR symbol is drawn.
                    if (!wrapText)
                        return true;

                    // CR LF draws both symbols but produces one LineBreak.
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                        var lfSymbol = Soltenor.Utilities.Texts.HiddenFormattingSymbolsUtility.GetOverlaySymbol(text[i]);
                        if (lfSymbol != null)
                            AddStyledRun(textBlock, lfSymbol, highlightBrush, hiddenForeground);
                    }

                    textBlock.Inlines.Add(new LineBreak());
                    continue;
                }

                var hiddenSpaceSymbol = Soltenor.Utilities.Texts.HiddenFormattingSymbolsUtility.GetOverlaySymbol(ch);
                if (hiddenSpaceSymbol != null)
                {
                    if (currentRun.Length > 0)
                    {
                        AddStyledRun(textBlock, currentRun.ToString(), highlightBrush, null);
                        currentRun.Clear();
                    }
                    AddStyledRun(textBlock, hiddenSpaceSymbol, highlightBrush, hiddenForeground);

                    // Allow break after regular spaces so word-wrap still works (ZW space)
                    if (ch == ' ' || ch == '\t' || (ch >= '\u2000' && ch <= '\u200A') || ch == '\u205F' || ch == '\u3000' || ch == '\u1680')
                        currentRun.Append('\u200B');
                    continue;
                }

                currentRun.Append(ch);
            }

            if (currentRun.Length > 0)
                AddStyledRun(textBlock, currentRun.ToString(), highlightBrush, null);

            return false;
        }

        static void AddTextWithLineBreaks(TextBlock textBlock, string text, Brush highlightBrush)
        {
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' || text[i] == '\n')
                {
                    if (i > start)
                    {
                        AddStyledRun(textBlock, text.Substring(start, i - start), highlightBrush, null);
                    }
                    // CR LF counts as one break, while a lone CR or lone LF is one break each. For
                    // example "a\r\n\nb" gives a, break, break, b.
                    if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    textBlock.Inlines.Add(new System.Windows.Documents.LineBreak());
                    start = i + 1;
                }
            }

            if (start < text.Length)
            {
                AddStyledRun(textBlock, text.Substring(start), highlightBrush, null);
            }
        }

        static void AddStyledRun(TextBlock textBlock, string text, Brush background, Brush foreground)
        {
            var run = new Run(text);
            if (background != null)
                run.Background = background;
            if (foreground != null)
                run.Foreground = foreground;

            // Ensure all runs use the same font size and family as the TextBlock
            run.FontSize = textBlock.FontSize;
            run.FontFamily = textBlock.FontFamily;
            textBlock.Inlines.Add(run);
        }

        static int FindLineBreakIndex(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' || text[i] == '\n')
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Checks if the entire text span is covered by highlights.
        /// Used to decide whether to use light or dark arrow image for tags.
        /// </summary>
        static bool IsFullyHighlighted(string text, List<ElementRange> highlights)
        {
            // An empty tag text or no highlights counts as not highlighted, so the tag uses the
            // normal arrow brushes.
            if (highlights.Count == 0 || string.IsNullOrEmpty(text))
                return false;

            // Check if highlights cover the entire text from 0 to text.Length
            int lastCoveredPos = 0;
            foreach (var highlight in highlights)
            {
                // Any uncovered position means the tag is not fully highlighted. For a length-6
                // text, ranges 0..2 and 3..5 reach 6 and return true; 0..2 and 4..5 leave 3
                // uncovered and return false.
                if (highlight.Start > lastCoveredPos)
                    return false; // gap before this highlight
                lastCoveredPos = Math.Max(lastCoveredPos, highlight.End + 1);
            }

            return lastCoveredPos >= text.Length;
        }

        #endregion
    }
}
