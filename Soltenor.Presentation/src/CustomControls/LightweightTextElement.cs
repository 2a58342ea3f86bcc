using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Utilities;
using Soltenor.Utilities.Texts;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// A lightweight custom UI element that renders text with formatted runs.
    /// This replaces TextBlock for acceptable grid cell performance,
    /// avoiding full text editor overhead.
    /// </summary>
    public class LightweightTextElement : FrameworkElement
    {
        // Cached configuration - initialized once
        private static IOptionsSettings? _settings;
        /// <summary>
        /// Frozen brush shared by every instance; recreated only when the configured colour code
        /// changes.
        /// </summary>
        private static SolidColorBrush? _hiddenSymbolBrush;
        private static SolidColorBrush? _highlightedBrush;
        /// <summary>
        /// Colour code the current hidden symbol brush was built from, compared against settings to
        /// detect a change.
        /// </summary>
        private static uint _cachedColorCode;

        // Shared set of hidden formatting symbols for fast lookup
        private static readonly HashSet<char> _hiddenSymbols;

        // Shared typeface
        private static Typeface? _typeface;

        // Run data
        private readonly FormattedText? _formattedText;
        /// <summary>
        /// StartIndex and Length index into _displayText; StartX and EndX stay 0 until the first
        /// render fills them in.
        /// </summary>
        private readonly List<HiddenSymbolRange> _hiddenRanges;
        private readonly List<HighlightedRange> _highlightedRanges;
        private readonly string _displayText;
        private readonly double _fontSize;

        // Lazy tooltip - only created on mouse enter
        private ToolTip? _lazyToolTip;

        // Default font size
        private const double DefaultFontSize = 14;

        /// <summary>
        /// Set during measure but not read anywhere in this class.
        /// </summary>
        private double _maxWidth = double.PositiveInfinity;

        /// <summary>
        /// Represents a highlighted range of text with background highlighting.
        /// </summary>
        private struct HighlightedRange
        {
            public int StartIndex;
            public int Length;
            public System.Windows.Media.Brush? Background;
        }

        /// <summary>
        /// Represents a hidden symbol range with position information.
        /// </summary>
        private struct HiddenSymbolRange
        {
            public int StartIndex;
            public int Length;
            public double StartX;
            public double EndX;
            public string? ToolTipText;
        }

        /// <summary>
        /// The symbol set is built once per process, before any instance exists.
        /// </summary>
        static LightweightTextElement()
        {
            // Pre-initialize hidden symbols set for fast lookup
            _hiddenSymbols = new HashSet<char>(HiddenFormattingSymbolsUtility.GetHiddenFormattingSymbols());
        }

        /// <summary>
        /// Initializes static resources if not already done.
        /// </summary>
        private static void EnsureInitialized()
        {
            // Resolved through the service locator on first construction, so the locator must be
            // configured before any element is created.
            if (_settings == null)
            {
                _settings = CommonServiceLocator.ServiceLocator.Current.GetInstance<IOptionsSettings>();
            }

            if (_typeface == null)
            {
                _typeface = new Typeface(
                    SystemFonts.MessageFontFamily,
                    FontStyles.Normal,
                    FontWeights.Normal,
                    FontStretches.Normal);
            }

            // Try to find highlighted brush from application resources
            if (_highlightedBrush == null)
            {
                // Null when the resource is missing or is not a SolidColorBrush; highlighted
                // ranges then get a null background and are never painted.
                _highlightedBrush = Application.Current.Resources["SegmentHighlighted"] as SolidColorBrush;
            }
        }

        /// <summary>
        /// Lazily creates or updates the hidden symbol brush when colour changes.
        /// </summary>
        private static void UpdateHiddenSymbolBrush()
        {
            // Compares the numeric code rather than the colour, so a change to HiddenSymbolsColor
            // alone is only picked up once HiddenSymbolsColorCode also changes.
            if (_hiddenSymbolBrush == null || _cachedColorCode != _settings!.HiddenSymbolsColorCode)
            {
                _hiddenSymbolBrush = new SolidColorBrush(_settings!.HiddenSymbolsColor);
                if (_hiddenSymbolBrush.CanFreeze)
                {
                    // Freezing makes the brush read-only, so one instance can be shared across all
                    // elements.
                    _hiddenSymbolBrush.Freeze();
                }
                _cachedColorCode = _settings.HiddenSymbolsColorCode;
            }
        }

        public LightweightTextElement(
            List<RunInfo> runs,
            FlowDirection flowDirection,
            CultureInfo culture,
            double fontSize = DefaultFontSize)
        {
            // Runs on every construction, but each static is only filled while it is still null.
            EnsureInitialized();

            _hiddenRanges = [];
            _highlightedRanges = [];

            // Determine font family from first run or use system default
            FontFamily fontFamily = runs.Count > 0 && runs[0].FontFamily != null
                ? runs[0].FontFamily!
                : SystemFonts.MessageFontFamily;

            // The first run alone decides the size and font for the whole text; a first run with
            // FontSize 0 or less falls back to the fontSize parameter.
            _fontSize = runs.Count > 0 && runs[0].FontSize > 0
                ? runs[0].FontSize
                : fontSize;

            // Create typeface from SystemFonts
            var typeface = new Typeface(
                fontFamily,
                FontStyles.Normal,
                FontWeights.Normal,
                FontStretches.Normal);

            // Build display text and track hidden symbol ranges
            var textBuilder = new StringBuilder();

            // Runs with null or empty text are skipped entirely, so they add neither text nor a
            // range.
            foreach (RunInfo run in runs)
            {
                if (!string.IsNullOrEmpty(run.Text))
                {
                    // A run may be both hidden formatting and highlighted and then adds to both
                    // lists. Each start index is the builder length before Append, e.g. runs "ab"
                    // then "<x>" give a hidden range at index 2 with length 3.
                    if (run.IsHiddenFormatting)
                    {
                        // Track hidden symbol range (position will be calculated after layout)
                        _hiddenRanges.Add(new HiddenSymbolRange
                        {
                            StartIndex = textBuilder.Length,
                            Length = run.Text!.Length,
                            ToolTipText = run.ToolTip
                        });
                    }
                    // The run's own Background is ignored here; every highlight uses the shared
                    // resource brush.
                    if (run.IsHighlighted)
                    {
                        // Track highlighted range
                        _highlightedRanges.Add(new HighlightedRange
                        {
                            StartIndex = textBuilder.Length,
                            Length = run.Text!.Length,
                            Background = _highlightedBrush,
                        });
                    }
                    textBuilder.Append(run.Text);
                }
            }

            _displayText = textBuilder.ToString();

            // Create formatted text for rendering
            if (string.IsNullOrEmpty(_displayText))
            {
                // Empty text leaves the ranges in place but nothing is drawn; measure still
                // reserves one line height.
                _formattedText = null;
                return;
            }

            // Get DPI scale - default to 1.0 if unavailable
            double pixelsPerDip = 1.0;
            try
            {
                // The element is not yet in a visual tree at this point, so the call may fail;
                // text is then laid out at 1.0 pixels per dip.
                pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            }
            catch
            {
                // Ignore DPI detection errors during construction
                pixelsPerDip = 1.0;
            }

            _formattedText = new FormattedText(
                _displayText,
                culture ?? CultureInfo.CurrentCulture,
                flowDirection,
                typeface,
                _fontSize,
                Brushes.Black,
                pixelsPerDip);

            // Apply hidden symbol styling using shared brush
            UpdateHiddenSymbolBrush();
            foreach (var range in _hiddenRanges)
            {
                // Only the hidden ranges get a different foreground; all other text is drawn
                // black.
                _formattedText.SetForegroundBrush(
                    (System.Windows.Media.Brush)_hiddenSymbolBrush!,
                    range.StartIndex,
                    range.Length);
            }
        }

        /// <summary>
        /// Measures the text and calculates hidden symbol positions.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Empty text still takes 1.2 times the font size in height, e.g. 14 becomes 16.8, so
            // rows keep a consistent height.
            if (_formattedText == null)
                return new Size(0, _fontSize * 1.2);

            // If available width is finite and greater than 0, use it for wrapping
            if (!double.IsInfinity(availableSize.Width) && availableSize.Width > 0)
            {
                // Setting MaxTextWidth makes the text wrap, so its height can grow with a narrower
                // width.
                _maxWidth = availableSize.Width;
                _formattedText.MaxTextWidth = availableSize.Width;
            }

            // Under an infinite width the text's own width is returned, because Math.Min picks the
            // finite value.
            return new Size(Math.Min(_formattedText.Width, availableSize.Width), _formattedText.Height);
        }

        /// <summary>
        /// Renders the formatted text.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (_formattedText == null)
                return;

            // Draw highlighted background rectangles first (behind text)
            if (_highlightedRanges.Count > 0)
            {
                // Highlights are painted before the text so they sit behind the glyphs.
                foreach (var range in _highlightedRanges)
                {
                    // Get the geometry for the highlight range
                    Geometry? geometry = _formattedText.BuildHighlightGeometry(new Point(0, 0), range.StartIndex, range.Length);
                    if (geometry != null && range.Background != null)
                    {
                        // Fill the highlight geometry
                        dc.DrawGeometry(range.Background, null, geometry);
                    }
                }
            }

            // Draw the formatted text
            dc.DrawText(_formattedText, new Point(0, 0));

            // Calculate hidden symbol positions
            if (_hiddenRanges.Count > 0)
            {
                // Positions depend on layout, so they are recomputed on each render. Until the
                // first render every range is 0..0, so only x = 0 matches.
                CalculateHiddenRangePositions();
            }
        }

        /// <summary>
        /// Calculates the X positions of hidden symbol ranges for tooltip detection.
        /// </summary>
        private void CalculateHiddenRangePositions()
        {
            // For each hidden range, get the bounding box to determine X positions
            for (int i = 0; i < _hiddenRanges.Count; i++)
            {
                // HiddenSymbolRange is a struct, so this is a copy and must be written back into
                // the list.
                var range = _hiddenRanges[i];

                // Get geometry for character range to find bounds
                Geometry? geometry = _formattedText!.BuildHighlightGeometry(new Point(0, 0), range.StartIndex, range.Length);
                if (geometry != null)
                {
                    // Only horizontal bounds are kept. With wrapped text a range spanning lines
                    // gets the union of its lines, and vertical position is ignored.
                    Rect bounds = geometry.Bounds;
                    range.StartX = bounds.Left;
                    range.EndX = bounds.Right;
                    // Ranges with a null geometry keep their previous X values.
                    _hiddenRanges[i] = range;  // Update the struct in the collection
                }
            }
        }

        /// <summary>
        /// Handles mouse move to show tooltips for hidden symbols.
        /// Lazily creates the tooltip only when needed.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Elements without hidden ranges never allocate a tooltip.
            if (_hiddenRanges.Count == 0)
                return;

            Point position = e.GetPosition(this);

            // Find any hidden symbol range at this X position
            string? tooltip = FindTooltipAtPosition(position.X);

            // A hidden range whose ToolTipText is null behaves as if there were no range here.
            if (tooltip != null)
            {
                // Lazy create tooltip only when we have something to show
                if (_lazyToolTip == null)
                {
                    _lazyToolTip = new ToolTip();
                }
                _lazyToolTip.Content = tooltip;
                // The tooltip is opened by hand on each move instead of waiting for the hover
                // delay, so it tracks the symbol under the pointer.
                _lazyToolTip.IsOpen = true;
                _lazyToolTip.PlacementTarget = this;
                ToolTip = _lazyToolTip;
                return;
            }

            if (_lazyToolTip != null)
            {
                _lazyToolTip.IsOpen = false;
            }
            // Clearing ToolTip stops the standard hover tooltip from reopening over ordinary text.
            ToolTip = null;
        }

        /// <summary>
        /// Handles mouse leave to hide tooltip.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_lazyToolTip != null)
            {
                _lazyToolTip.IsOpen = false;
            }
            ToolTip = null;
        }

        /// <summary>
        /// Finds tooltip text at the given X coordinate.
        /// </summary>
        private string? FindTooltipAtPosition(double x)
        {
            // The first matching range wins, which matters where ranges touch because both ends
            // are inclusive.
            foreach (var range in _hiddenRanges)
            {
                if (x >= range.StartX && x <= range.EndX)
                {
                    return range.ToolTipText;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a TextElement from a collection of Run elements.
        /// This is the main factory method for virtualization.
        /// </summary>
        public static LightweightTextElement FromRuns(
            List<Run> runs,
            FlowDirection flowDirection,
            CultureInfo culture,
            double fontSize = DefaultFontSize)
        {
            var runInfos = new List<RunInfo>(runs.Count);

            foreach (Run run in runs)
            {
                // Use attached property for metadata
                bool isHiddenFormatting = Soltenor.Presentation.UI.AttachedProperties.SegmentEditorAttached.GetIsHiddenFormatting(run);
                bool isHighlighted = Soltenor.Presentation.UI.AttachedProperties.SegmentEditorAttached.GetIsHighlighted(run);

                runInfos.Add(new RunInfo
                {
                    Text = run.Text,
                    IsHiddenFormatting = isHiddenFormatting,
                    ToolTip = run.ToolTip as string,
                    FontFamily = run.FontFamily,
                    FontSize = run.FontSize,
                    IsHighlighted = isHighlighted,
                    Background = run.Background
                });
            }

            return new LightweightTextElement(runInfos, flowDirection, culture, fontSize);
        }

        /// <summary>
        /// Lightweight struct containing text run information.
        /// </summary>
        public struct RunInfo
        {
            public string? Text;
            public bool IsHiddenFormatting;
            public string? ToolTip;
            public FontFamily? FontFamily;
            public double FontSize;
            public bool IsHighlighted;
            public System.Windows.Media.Brush? Background;
        }
    }
}
