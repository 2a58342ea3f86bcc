/*
 * Lets markup add a GroupStyle to an ItemsControl's GroupStyle collection through an attached
 * property. Setting the property runs the change callback, which appends the new style to the
 * target's collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Soltenor.Presentation.UI.AttachedProperties
{
    public static class ComboBoxGroupStyle
    {
        public static readonly DependencyProperty AppendGroupStyleProperty =
            DependencyProperty.RegisterAttached("AppendGroupStyle", 
                typeof(GroupStyle), 
                typeof(ComboBoxGroupStyle), 
                new PropertyMetadata(AppendGroupStyleChanged));

        public static GroupStyle GetAppendGroupStyle(DependencyObject obj)
        {
            return (GroupStyle)obj.GetValue(AppendGroupStyleProperty);
        }

        public static void SetAppendGroupStyle(DependencyObject obj, GroupStyle style)
        {
            obj.SetValue(AppendGroupStyleProperty, style);
        }

        /// <summary>
        /// Each change adds one more style and never removes the old value, so styles pile up. A
        /// target that is not an ItemsControl throws, and a null new value adds nothing.
        /// </summary>
        private static void AppendGroupStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ItemsControl comboBox))
                throw new InvalidOperationException("Can only add GroupStyle to ItemsControl");

            if (e.NewValue is GroupStyle newGroupStyle)
                comboBox.GroupStyle.Add(newGroupStyle);
        }
    }
}
