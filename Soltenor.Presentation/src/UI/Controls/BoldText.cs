using System.Windows;
using System.Windows.Documents;

namespace Soltenor.Presentation.UI.Controls
{
    /// <summary>
    /// Attached property that turns a TextBlock into a bold-mixing text: the bound string uses
    /// <see cref="Marker"/> to delimit bold runs, and the runs between markers are rendered bold
    /// while the rest uses the TextBlock's own style.
    /// </summary>
    public static class BoldText
    {
        /// <summary>
        /// This is a control character, so bound text must not contain it except as a bold
        /// delimiter.
        /// </summary>
        public static readonly char Marker = '\u0001';

        public static readonly DependencyProperty MarkupProperty =
            DependencyProperty.RegisterAttached("Markup", typeof(string), typeof(BoldText),
                new PropertyMetadata(null, OnMarkupChanged));

        public static void SetMarkup(DependencyObject element, string value)
        {
            element.SetValue(MarkupProperty, value);
        }

        public static string GetMarkup(DependencyObject element)
        {
            return (string)element.GetValue(MarkupProperty);
        }

        private static void OnMarkupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is System.Windows.Controls.TextBlock textBlock))
                return;

            // Inlines are cleared first, so a null or empty value leaves the TextBlock blank.
            textBlock.Inlines.Clear();

            var markup = e.NewValue as string;

            if (string.IsNullOrEmpty(markup))
                return;

            // Odd-index parts lie between markers. For example, "a" + Marker + "b" + Marker + "c"
            // splits into a, b and c, with b bold. An unclosed marker leaves the rest of the text
            // bold.
            var parts = markup.Split(Marker);

            for (int i = 0; i < parts.Length; i++)
            {
                // Empty parts come from adjacent or edge markers. Skipping them leaves the index,
                // and so the bold parity, unchanged.
                if (parts[i].Length == 0)
                    continue;

                var run = new Run(parts[i]);

                if (i % 2 == 1)
                    run.FontWeight = FontWeights.Bold;

                textBlock.Inlines.Add(run);
            }
        }
    }
}
