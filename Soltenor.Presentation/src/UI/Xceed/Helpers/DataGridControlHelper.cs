/*
 * Lets XAML bind a command that runs on a right-click in a grid row. Setting the attached property
 * on a DataGridControl adds a preview right-button event setter to its item container style, and
 * the handler passes the clicked container's DataContext to the command.
 */
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Helpers
{
    public static class DataGridControlHelper
    {
        /// <summary>
        /// The metadata callback, not the getter or setter, does the event wiring whenever this
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty PreviewMouseRightButtonDownCommandProperty =
            DependencyProperty.RegisterAttached("PreviewMouseRightButtonDownCommand",
                typeof(ICommand), typeof(DataGridControlHelper),
                new FrameworkPropertyMetadata(PreviewMouseRightButtonDownCommandChanged));

        public static ICommand GetPreviewMouseRightButtonDownCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(PreviewMouseRightButtonDownCommandProperty);
        }

        public static void SetPreviewMouseRightButtonDownCommand(DependencyObject obj, ICommand command)
        {
            obj.SetValue(PreviewMouseRightButtonDownCommandProperty, command);
        }

        private static void PreviewMouseRightButtonDownCommandChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Only DataGridControl targets with a non-null command get a handler; other cases
            // leave the grid unchanged.
            var dataGridControl = source as DataGridControl;
            if (dataGridControl != null)
            {
                var command = e.NewValue as ICommand;
                if (command != null)
                {
                    var previewRightButtonDownAction = new System.Action<object, MouseEventArgs>((o, args) =>
                    {
                        // The sender is the container the style applies to, so its DataContext is
                        // that row's item.
                        command.Execute(((FrameworkElement)o).DataContext);
                    });
                        var previewMouseRightButtonDownEventSetter = new EventSetter(
                        UIElement.PreviewMouseRightButtonDownEvent, new MouseButtonEventHandler(previewRightButtonDownAction));

                    if (dataGridControl.ItemContainerStyle == null)
                    {
                        // A new style gives the setter somewhere to go when none was assigned.
                        dataGridControl.ItemContainerStyle = new Style();
                    }

                    dataGridControl.ItemContainerStyle.Setters.Add(previewMouseRightButtonDownEventSetter);
                }
            }
        }
    }
}
