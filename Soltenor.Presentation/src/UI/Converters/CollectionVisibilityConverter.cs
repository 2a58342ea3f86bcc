using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Soltenor.Presentation.UI.Converters
{
    /// <summary>
    /// Visible when the collection (or item count) has items; with VisibleIfEmpty, visible when it has none.
    /// </summary>
    public class CollectionVisibilityConverter : IValueConverter
    {
        public bool VisibleIfEmpty { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isEmpty = value is int count ? count == 0 : !(value is IEnumerable items) || !items.GetEnumerator().MoveNext();
            return isEmpty == VisibleIfEmpty ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
