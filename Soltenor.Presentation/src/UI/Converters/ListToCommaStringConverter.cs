/*
 * Converts between a list of strings and a single comma-separated line of text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.UI.Converters
{
    public class ListToCommaStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = value as List<string>;
            // Each item gets a trailing ", ", so ["a","b"] becomes "a, b, ", and the last two
            // characters are then removed to give "a, b". A null or empty list yields an empty
            // string.
            var rows = list?.Aggregate(string.Empty, (x, y) => $"{x}{y}, ") ?? string.Empty;
            return string.IsNullOrEmpty(rows) ? string.Empty : rows.Remove(rows.Length - 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Splitting drops empty pieces, so "a,,b" gives ["a","b"]. A piece holding only spaces
            // survives as an empty string after trimming, and a null value returns null.
            return value?.ToString()
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.NormalizedSpaces().Trim())
                .ToList();
        }
    }
}
