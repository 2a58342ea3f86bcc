/*
 * Writes each value as a plain run into the shared inline list for clipboard output, giving
 * highlighted text the application's SegmentHighlighted brush.
 */
using Soltenor.Presentation.CustomControls.UiBuilders;
using System.Windows;
using System.Windows.Documents;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    internal class ElementClipboardWriter : ElementWriter
    {
        protected override void WriteValue(string value, bool isHighlighted)
        {
            var run = new Run(value);

            if (isHighlighted)
            {
                // If the resource is missing or is not a SolidColorBrush, the cast yields null and
                // the run gets no highlight background.
                run.Background = Application.Current.Resources["SegmentHighlighted"] as System.Windows.Media.SolidColorBrush;
            }

            _inlines.Add(run);
        }
    }
}
