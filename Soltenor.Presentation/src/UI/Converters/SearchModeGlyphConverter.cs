/*
 * Chooses a PNG icon path for each search mode, for display only. Convert casts the value, and
 * GetGlyph maps it to an icon file name and builds a relative path into the icons folder of the
 * Presentation assembly.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Soltenor.Core.AppSettings.Models;

namespace Soltenor.Presentation.UI.Converters
{
    public class SearchModeGlyphConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value that is not a SearchMode throws at the cast.
            return GetGlyph((SearchMode)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        private static string GetGlyph(SearchMode mode)
        {
            string glyph;

            switch (mode)
            {
                case SearchMode.SourceAndTarget:
                    glyph = "source-target";
                    break;
                case SearchMode.SourceNotTarget:
                    glyph = "source-not-target";
                    break;
                case SearchMode.TargetNotSource:
                    glyph = "target-not-source";
                    break;
                case SearchMode.DifferentAmountInSourceAndTarget:
                    glyph = "different-amount-search-target";
                    break;
                default:
                    // An unmapped mode throws instead of returning a fallback path, so every mode
                    // needs an icon entry here.
                    throw new NotSupportedException("Unknown search mode");
            }

            // For example, SourceNotTarget gives
            // "/Presentation;Component/Resources/icons/source-not-target.png", which is returned
            // as a plain string.
            return string.Format("/Presentation;Component/Resources/icons/{0}.png", glyph);
        }
    }
}
