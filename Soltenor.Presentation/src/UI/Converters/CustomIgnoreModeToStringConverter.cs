/*
 * Maps a CustomIgnoreMode value to its localized description for display. Convert first guards the
 * empty-string case, then hands the enum to GetDescription, which returns resource text for the
 * two known modes and an empty string otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Soltenor.Core.AppSettings.Enums;
using CheckIgnoresRes = Soltenor.Presentation.Resources.CustomIgnores;

namespace Soltenor.Presentation.UI.Converters
{
    public class CustomIgnoreModeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string returns UnsetValue so the target keeps its default instead of the
            // cast below throwing. Null or any other non-enum value still reaches the cast and
            // throws.
            if(value as string == string.Empty)
                return DependencyProperty.UnsetValue;
            return GetDescription((CustomIgnoreMode) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        private static string GetDescription(CustomIgnoreMode mode)
        {
            switch (mode)
            {
                case CustomIgnoreMode.RemoveFromReport:
                    return CheckIgnoresRes.IgnoreModeRemove;
                case CustomIgnoreMode.MarkAsNoError:
                    return CheckIgnoresRes.IgnoreModeMarkAsNoError;
                // An unknown mode produces empty text rather than an exception.
                default:
                    return string.Empty;
            }
        }
    }
}
