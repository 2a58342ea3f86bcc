/*
 * Defines two attached properties, a string GroupName and a bool IsParent, that any element can
 * carry as markers. Nothing here reacts to changes: both are plain stored values, read and written
 * through the Get/Set accessor pairs that XAML needs.
 */
using System.Windows;

namespace Soltenor.Presentation.UI.AttachedProperties
{
    public class CheckBoxGroupName
    {
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.RegisterAttached("GroupName",
                typeof(string),
                typeof(CheckBoxGroupName));

        public static string GetGroupName(DependencyObject obj)
        {
            return (string)obj.GetValue(GroupNameProperty);
        }

        public static void SetGroupName(DependencyObject obj, string value)
        {
            obj.SetValue(GroupNameProperty, value);
        }

        /// <summary>
        /// Defaults to false, so an element counts as a non-parent unless it sets this. GroupName
        /// has no metadata and reads null until set.
        /// </summary>
        public static readonly DependencyProperty IsParentProperty =
            DependencyProperty.RegisterAttached("IsParent",
                typeof(bool),
                typeof(CheckBoxGroupName), new PropertyMetadata(false));

        public static bool GetIsParent(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsParentProperty);
        }

        public static void SetIsParent(DependencyObject obj, bool value)
        {
            obj.SetValue(IsParentProperty, value);
        }
    }
}
