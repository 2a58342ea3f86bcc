/*
 * Computes a three-state checkbox value for a group header from the custom check entries in that
 * group. It expects exactly three bound values: the entry collection, the group name, and a third
 * value that is never read here but still counts toward the length check. The result is true when
 * all entries in the group are active, false when none are, and null for a mixture.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;

namespace Soltenor.Presentation.UI.Converters
{
    public class GroupHeaderCheckboxUpdaterMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 3)
                return DependencyProperty.UnsetValue;

            var collection = values[0] as ObservableCollection<CustomCheckEntry>;
            if (collection == null)
                return DependencyProperty.UnsetValue;

            var groupName = values[1] as string;

            // The query is lazy, so each All call below enumerates the collection again.
            var checksInGroup = collection.Where(x => x.Group.Value == groupName);

            // An empty group satisfies All vacuously and therefore shows as checked.
            if (checksInGroup.All(x => x.IsActive.Value))
                return true;

            if (checksInGroup.All(x => !x.IsActive.Value))
                return false;

            // Null puts a three-state CheckBox into its indeterminate state.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { DependencyProperty.UnsetValue, DependencyProperty.UnsetValue, DependencyProperty.UnsetValue };
        }
    }
}
