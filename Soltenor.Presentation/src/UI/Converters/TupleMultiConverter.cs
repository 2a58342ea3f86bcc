using System;
using System.Globalization;
using System.Windows.Data;

namespace Soltenor.Presentation.UI.Converters
{
    /// <summary>
    /// Pairs the first two bound values into a Tuple&lt;object, object&gt;, for a command that reads
    /// both from its one parameter (a group header's check state and the group's name).
    /// </summary>
    public class TupleMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Tuple.Create(values[0], values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
