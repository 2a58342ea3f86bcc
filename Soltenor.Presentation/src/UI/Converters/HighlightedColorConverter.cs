/*
 * Supplies the SegmentHighlighted brush for a true value and UnsetValue otherwise. The bound
 * property then falls back to its default or style value when the value is not highlighted.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Soltenor.Presentation.UI.Converters
{
    public class HighlightedColorConverter : IValueConverter
    {
        private readonly SolidColorBrush _highlightedColor;

        public HighlightedColorConverter()
        {
            // The brush is read once per converter instance. It is null if the resource is missing
            // or is not a SolidColorBrush.
            _highlightedColor = Application.Current.Resources["SegmentHighlighted"] as SolidColorBrush;
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The nullable cast treats null as false, while a non-bool value throws.
            if(!((bool?)value).GetValueOrDefault())
                return DependencyProperty.UnsetValue;
            
            return _highlightedColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
