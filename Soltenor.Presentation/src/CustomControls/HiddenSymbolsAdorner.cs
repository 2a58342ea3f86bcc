/*
 * An adorner over a RichTextBox that, on each render, walks every text run of the document. Over
 * each character for which HiddenFormattingSymbolsUtility returns an overlay symbol, it draws a
 * small glyph centred on that character. The colour comes from the segment view settings through
 * the service locator, and the font comes from the box itself.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CommonServiceLocator;
using Soltenor.Utilities.Texts;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// Draws the overlay symbol of each hidden formatting character (spaces, tabs, ...) over the text of
    /// a rich text box, in the hidden symbols colour.
    /// </summary>
    public class HiddenSymbolsAdorner : Adorner
    {
        private readonly RichTextBox _box;

        public HiddenSymbolsAdorner(RichTextBox box) : base(box)
        {
            _box = box;
            // Hit testing is off, so clicks and selection pass through the overlay to the text box
            // beneath.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var brush = new SolidColorBrush(ServiceLocator.Current.GetInstance<ISegmentViewSettings>().HiddenSymbolsColor);
            var typeface = new Typeface(_box.FontFamily, _box.FontStyle, _box.FontWeight, _box.FontStretch);
            var dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            // The loop steps from one context position to the next and examines only positions
            // followed by text; the offset i counts from the start of that text run.
            for (var pointer = _box.Document.ContentStart; pointer != null; pointer = pointer.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (pointer.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text)
                    continue;
                var text = pointer.GetTextInRun(LogicalDirection.Forward);
                for (var i = 0; i < text.Length; i++)
                {
                    var symbol = HiddenFormattingSymbolsUtility.GetOverlaySymbol(text[i]);
                    if (string.IsNullOrEmpty(symbol))
                        continue;
                    var rect = pointer.GetPositionAtOffset(i).GetCharacterRect(LogicalDirection.Forward);
                    // The glyph is centred between the character's leading edge and the trailing
                    // edge at the next position. When no position follows, the character's own
                    // rect is used, which centres the glyph on its left edge. Example: rect.X 10,
                    // next.X 20 and glyph width 4 give x = (10 + 20 − 4) / 2 = 13.
                    var next = pointer.GetPositionAtOffset(i + 1)?.GetCharacterRect(LogicalDirection.Backward) ?? rect;
                    var glyph = new FormattedText(symbol, CultureInfo.CurrentUICulture, _box.FlowDirection, typeface,
                        rect.Height > 0 ? rect.Height * 0.7 : _box.FontSize, brush, dpi);
                    drawingContext.DrawText(glyph, new Point((rect.X + next.X - glyph.Width) / 2, rect.Y + (rect.Height - glyph.Height) / 2));
                }
            }
        }
    }
}
