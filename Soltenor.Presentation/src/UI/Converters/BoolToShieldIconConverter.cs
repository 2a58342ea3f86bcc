/*
 * Picks one of three shield icons from application resources for a nullable boolean. True gives
 * the full shield, null gives the half shield, and false or any non-bool value gives the
 * transparent one. The resource is looked up on each conversion rather than cached.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ImageSource = System.Windows.Media.ImageSource;

namespace Soltenor.Presentation.UI.Converters
{
    public class BoolToShieldIconConverter : IValueConverter
    {
        private const string ShieldResource = "ShieldIcon";
        private const string HalfShieldResource = "HalfShieldIcon";
        private const string TransparentShieldResource = "TransparentShieldIcon";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string iconKey;
            // Null is checked first because the pattern test below would otherwise treat it the
            // same as false.
            if (value == null)
            {
                iconKey = HalfShieldResource;
            }
            else if (value is bool v && v)
            {
                iconKey = ShieldResource;
            }
            else
            {
                iconKey = TransparentShieldResource;
            }
            
            // TryFindResource yields null instead of throwing when the key is missing, and the as
            // cast yields null for a resource that is not an ImageSource, so either case leaves
            // the image blank.
            return Application.Current.TryFindResource(iconKey) as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
