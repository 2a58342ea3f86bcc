/*
 * Draws one tag as a light element: its text on a filled rectangle, with a triangular arrow cap on
 * one side chosen from the tag kind and reading direction. The constructor builds the formatted
 * text once and, on first use, loads brushes from application resources that all instances share.
 * MeasureOverride sizes the element from that text plus padding and arrows, and OnRender fills the
 * slot in the current background. Changing IsInvalid or IsHighlighted only redraws, because color
 * never affects size.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Presentation.CustomControls
{
    public class LightweightTagLabel : FrameworkElement
    {
        // Cached arrow geometries
        private static readonly Geometry LeftArrow = Geometry.Parse("M7,0 L0,9 L7,18 Z");
        /// <summary>
        /// Both arrows are 7 wide and 18 tall, matching ArrowWidth and ArrowHeight; they are drawn
        /// at the origin and moved into place by a transform in OnRender.
        /// </summary>
        private static readonly Geometry RightArrow = Geometry.Parse("M0,0 L7,9 L0,18 Z");
        /// <summary>
        /// Must equal the geometry height, since it is used to centre the arrows vertically.
        /// </summary>
        private const double ArrowHeight = 18;

        // Colors from resources
        private static Brush _normalBackground;
        /// <summary>
        /// Shared by every instance and filled once by EnsureBrushesInitialized.
        /// </summary>
        private static Brush _invalidBackground;
        private static Brush _highlightedBackground;
        private static Brush _foreground;
        /// <summary>
        /// Set only after all four brushes are loaded, so later constructors skip the resource
        /// lookups.
        /// </summary>
        private static bool _brushesInitialized;

        /// <summary>
        /// Passed in unchanged; only its Kind is read here.
        /// </summary>
        public TagCopyingObject TagData { get; }
        /// <summary>
        /// Built once with fixed text, size and foreground, so showing different text needs a new
        /// label.
        /// </summary>
        private readonly FormattedText _formattedText;
        private readonly TagKind _kind;
        private readonly bool _isRightToLeft;
        private readonly string _displayText;
        private readonly double _fontSize;

        private bool _isInvalid;

        /// <summary>
        /// Only changes the background, so the setter redraws without re-measuring and skips the
        /// redraw when the value is the same.
        /// </summary>
        public bool IsInvalid
        {
            get => _isInvalid;
            set
            {
                if (_isInvalid != value)
                {
                    _isInvalid = value;
                    InvalidateVisual();
                }
            }
        }

        private bool _isHighlighted;

        /// <summary>
        /// Takes priority over IsInvalid when choosing the background.
        /// </summary>
        public bool IsHighlighted
        {
            get => _isHighlighted;
            set
            {
                if (_isHighlighted != value)
                {
                    _isHighlighted = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Matches the 7-unit width of both arrow geometries.
        /// </summary>
        private const double ArrowWidth = 7;
        private const double HorizontalPadding = 3;
        /// <summary>
        /// Applied on both sides, so two neighbouring labels sit 2 units apart.
        /// </summary>
        private const double HorizontalMargin = 1;
        private const double DefaultFontSize = 14;

        public LightweightTagLabel(TagCopyingObject tagData, string displayText, bool isInvalid, bool isHighlighted,
            bool isRightToLeft, string tooltipText, double fontSize = DefaultFontSize)
        {
            // Must run before the FormattedText below, which uses _foreground.
            EnsureBrushesInitialized();

            TagData = tagData;
            _kind = tagData.Kind;
            _isInvalid = isInvalid;
            _isHighlighted = isHighlighted;
            _isRightToLeft = isRightToLeft;
            // A null text is treated as empty, so the label is measured and drawn as arrows only.
            _displayText = displayText ?? string.Empty;
            _fontSize = fontSize;

            // The text is always shaped left to right, and its DPI scale is read once here;
            // right-to-left layout is handled only by swapping the arrow sides.
            _formattedText = new FormattedText(
                _displayText,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal,
                    FontStretches.Normal),
                _fontSize,
                _foreground,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);

            // The tooltip is only set when there is text for it.
            if (!string.IsNullOrEmpty(tooltipText))
            {
                ToolTip = tooltipText;
            }

            // Forcing left-to-right stops WPF from mirroring this drawing inside a right-to-left
            // parent; arrow sides already follow _isRightToLeft.
            FlowDirection = FlowDirection.LeftToRight;
            Margin = new Thickness(HorizontalMargin, 0, HorizontalMargin, 0);
            VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Looks up four brushes by resource key on the current application and freezes those that
        /// can be frozen, making the shared instances read-only.
        /// </summary>
        private static void EnsureBrushesInitialized()
        {
            if (_brushesInitialized)
            {
                return;
            }

            _normalBackground = (Brush)Application.Current.FindResource("TagBackground");
            _invalidBackground = (Brush)Application.Current.FindResource("InvalidTagBackground");
            _highlightedBackground = (Brush)Application.Current.FindResource("SegmentHighlighted");
            _foreground = (Brush)Application.Current.FindResource("TagForeground");

            if (_normalBackground.CanFreeze) _normalBackground.Freeze();
            if (_invalidBackground.CanFreeze) _invalidBackground.Freeze();
            if (_highlightedBackground.CanFreeze) _highlightedBackground.Freeze();
            if (_foreground.CanFreeze) _foreground.Freeze();

            _brushesInitialized = true;
        }

        /// <summary>
        /// Highlighted wins over invalid: with both set, the highlighted brush is used.
        /// </summary>
        private Brush GetCurrentBackground()
        {
            if (_isHighlighted)
                return _highlightedBackground;
            if (_isInvalid)
                return _invalidBackground;
            return _normalBackground;
        }

        /// <summary>
        /// With text, width is text plus 3 padding on each side plus 7 per arrow; for example, text
        /// 40 wide on a left-to-right Start tag gives 40 + 6 + 7 = 53.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Measure text size directly
            double textWidth = _formattedText.Width;
            double textHeight = _formattedText.Height;

            // Calculate arrow space needed
            bool needsLeftArrow = _isRightToLeft
                ? _kind == TagKind.End
                : _kind == TagKind.Start;
            // In right-to-left mode the sides swap: Start gets the right arrow and End the left.
            bool needsRightArrow = _isRightToLeft
                ? _kind == TagKind.Start
                : _kind == TagKind.End;

            // Empty isolated tag (fluid tag) - fixed arrow width, no text padding
            double totalWidth;
            // A Standalone tag needs neither arrow, so its empty width would be 0; it is raised to
            // 7 below, while an empty Start or End tag is just its arrow, 7.
            if (string.IsNullOrEmpty(_displayText))
            {
                totalWidth = (needsLeftArrow ? ArrowWidth : 0) + (needsRightArrow ? ArrowWidth : 0);
                if (_kind == TagKind.Standalone)
                {
                    // An empty isolated tag should at least be as wide as a single arrow.
                    totalWidth = Math.Max(totalWidth, ArrowWidth);
                }
            }
            else
            {
                totalWidth = (textWidth + (HorizontalPadding * 2));
                if (needsLeftArrow) totalWidth += ArrowWidth;
                if (needsRightArrow) totalWidth += ArrowWidth;
            }

            // WPF layout quantization: DesiredSize is ceiling'd to integer pixels by the layout system.
            // Return the exact height; the rendering code will center within the actual layout slot.
            double height = (textHeight > 0 ? textHeight : _fontSize * 1.2);

            // If the text has no height, the height falls back to 1.2 times the font size, for
            // example 14 gives 16.8.
            return new Size(totalWidth, height);
        }

        /// <summary>
        /// Uses the size from arrange, which can differ from the measured size, so positions are
        /// computed from RenderSize.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            Brush bgBrush = GetCurrentBackground();
            var renderSize = RenderSize;
            double height = renderSize.Height;

            bool needsLeftArrow = _isRightToLeft
                ? _kind == TagKind.End
                : _kind == TagKind.Start;
            bool needsRightArrow = _isRightToLeft
                ? _kind == TagKind.Start
                : _kind == TagKind.End;

            double leftArrowSpace = needsLeftArrow ? ArrowWidth : 0;
            double rightArrowSpace = needsRightArrow ? ArrowWidth : 0;
            // The rectangle fills whatever width is left between the arrows.
            double centerWidth = renderSize.Width - leftArrowSpace - rightArrowSpace;

            // Draw center rectangle - also for empty isolated tags
            bool isEmptyIsolated = _kind == TagKind.Standalone && string.IsNullOrEmpty(_displayText);
            // An empty Start or End tag draws only its arrow; an empty Standalone tag draws a
            // plain rectangle.
            if (centerWidth > 0 && (!string.IsNullOrEmpty(_displayText) || isEmptyIsolated))
            {
                var rect = new Rect(leftArrowSpace, 0, centerWidth, height);
                dc.DrawRectangle(bgBrush, null, rect);
            }

            // Vertical center of actual render area (slot may be taller due to row stretching)
            double arrowYOffset = (height - ArrowHeight) / 2;

            // Draw left arrow if needed
            if (needsLeftArrow)
            {
                // The offset centres the 18-tall arrow, for example a height of 24 gives 3; a
                // height under 18 makes it negative.
                dc.PushTransform(new TranslateTransform(0, arrowYOffset));
                dc.DrawGeometry(bgBrush, null, LeftArrow);
                dc.Pop();
            }

            // Draw right arrow if needed
            if (needsRightArrow)
            {
                // Placed against the right edge of the actual render width, even if that is wider
                // than measured.
                dc.PushTransform(new TranslateTransform(renderSize.Width - ArrowWidth, arrowYOffset));
                dc.DrawGeometry(bgBrush, null, RightArrow);
                dc.Pop();
            }

            // Draw text
            if (!string.IsNullOrEmpty(_displayText))
            {
                double textX = leftArrowSpace + HorizontalPadding;
                // Text starts after the left arrow and padding, at the top edge.
                dc.DrawText(_formattedText, new Point(textX, 0));
            }
        }
    }
}
