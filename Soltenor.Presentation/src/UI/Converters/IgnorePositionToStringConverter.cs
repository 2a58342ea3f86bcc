/*
 * Maps a CustomIgnorePosition value to its localized description for display only. Convert returns
 * UnsetValue for an empty string; otherwise it casts the value and delegates to GetDescription.
 * ConvertBack never produces a source value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Soltenor.Core.AppSettings.Enums;
using CheckIgnoresRes = Soltenor.Presentation.Resources.CustomIgnores;

namespace Soltenor.Presentation.UI.Converters
{
    public class IgnorePositionToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the empty string is filtered out here. Null or any other type that is not this
            // enum throws at the cast below.
            if(value as string == string.Empty)
                return DependencyProperty.UnsetValue;
            
            return GetDescription((CustomIgnorePosition) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Each of the four named positions has its own resource string.
        /// </summary>
        private static string GetDescription(CustomIgnorePosition position)
        {
            switch (position)
            {
                case CustomIgnorePosition.BeforeHighlighting:
                    return CheckIgnoresRes.BeforeHighlightingDescription;
                case CustomIgnorePosition.InsideHighlighting:
                    return CheckIgnoresRes.InsideHighlightingDescription;
                case CustomIgnorePosition.AfterHighlighting:
                    return CheckIgnoresRes.AfterHighlightingDescription;
                case CustomIgnorePosition.IgnoreHighlighting:
                    return CheckIgnoresRes.IgnoreHighlightingDescription;
                default:
                    // Any value outside the four named positions yields empty text instead of
                    // throwing.
                    return string.Empty;
            }
        }
    }
}
