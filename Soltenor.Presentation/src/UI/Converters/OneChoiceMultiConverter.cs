/*
 * Binds one control's boolean to one of three source values so that at most one of them is on.
 * Convert reads the value at the index given by the parameter. ConvertBack either turns that index
 * on alone or turns all three off.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Soltenor.Presentation.UI.Converters
{
    public class OneChoiceMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// These arrays are returned as they are, so every binding receives the same array
        /// instances.
        /// </summary>
        public static object[] AllTurnOff = { false, false, false };
        public static object[] FirstTurnedOn = { true, false, false };
        public static object[] SecondTurnedOn = { false, true, false };
        public static object[] ThirdTurnedOn = { false, false, true };
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a boxed int from 0 to 2. A string parameter or an index
            // outside the values array throws.
            int paramMode = (int) parameter;
            return values[paramMode];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            // Unchecking any control sends false to all three sources, not only its own.
            if (!(bool) value) return AllTurnOff;

            switch ((int) parameter)
            {
                case 0:
                    return FirstTurnedOn;
                case 1:
                    return SecondTurnedOn;
                case 2:
                    return ThirdTurnedOn;
                default:
                    return AllTurnOff;
            }
        }
    }
}
