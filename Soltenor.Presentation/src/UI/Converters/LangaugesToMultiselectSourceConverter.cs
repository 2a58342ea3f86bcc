/*
 * Turns a list of Language objects into a dictionary keyed by localized name, with each language
 * as its value. Anything that is not a List<Language> yields UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.UI.Converters
{
    public class LangaugesToMultiselectSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(!(value is List<Language> collection))
                return System.Windows.DependencyProperty.UnsetValue;
            
            // ToDictionary throws if two languages share a localized name or if a name is null, so
            // names must be unique and non-null.
            return collection.ToDictionary(l => l.LocalizedName, l => (object)l);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
