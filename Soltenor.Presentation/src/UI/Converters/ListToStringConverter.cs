/*
 * Converts between a list of strings and multiline text, with one item per line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.UI.Converters
{
    public class ListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is List<string> list)) return string.Empty;

            // A leading empty item is removed from the bound list itself. Only the first item is
            // checked, so an empty item further on stays as a blank line.
            if (list.Any() && string.IsNullOrEmpty(list[0]))
                list.RemoveAt(0);
            
            var rows = list.ToDelimitedString(Environment.NewLine);
            return string.IsNullOrEmpty(rows) ? string.Empty : rows;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return new List<string>();

            // Splitting keeps empty entries, so blank lines become empty items, and text ending in
            // a newline, such as "a" followed by one, gives ["a", ""].
            return value.ToString()
                .Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                .ToList();
        }
    }
}
