/*
 * Turns a file load status value into a localized message string for display in a binding, and
 * works one way only. Convert picks one message per listed status and falls back to a generic
 * failure message. ConvertBack returns DependencyProperty.UnsetValue, so edits never flow back to
 * the source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Soltenor.Core.Data.Files;
using Soltenor.Core.Resources;

namespace Soltenor.Presentation.UI.Converters
{
    [Localizability(LocalizationCategory.NeverLocalize)]
    public sealed class BlFileStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            // The unboxing cast throws on null or on an unrelated type, so the binding must supply
            // a value of this enum.
            var s = (BlFileLoadStatus) value;

            switch (s)
            {
                case BlFileLoadStatus.Loaded:
                    return BlFileLoadStatusMessages.Loaded;

                case BlFileLoadStatus.Missing:
                    return BlFileLoadStatusMessages.Missing;

                case BlFileLoadStatus.Locked:
                    return BlFileLoadStatusMessages.Locked;

                case BlFileLoadStatus.Unsupported:
                    return BlFileLoadStatusMessages.Unsupported;

                case BlFileLoadStatus.Unlicensed:
                    // Unlicensed maps to the message about unlicensed languages rather than a key
                    // of the same name.
                    return BlFileLoadStatusMessages.UnlicensedLanguages;

                case BlFileLoadStatus.AccessDenied:
                    return BlFileLoadStatusMessages.AccessDenied;

                case BlFileLoadStatus.OutOfMemory:
                    return BlFileLoadStatusMessages.OutOfMemory;

                case BlFileLoadStatus.InvalidXml:
                    return BlFileLoadStatusMessages.InvalidXml;

                case BlFileLoadStatus.PathTooLong:
                    return BlFileLoadStatusMessages.PathTooLong;

                // Any status not listed above, including an undefined numeric value of the enum,
                // shows the generic failure text.
                default:
                    return BlFileLoadStatusMessages.Failed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
