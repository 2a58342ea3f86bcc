/*
 * After each click on the attached image button, recomputes the button's icon from the ignore
 * state of one group of check errors in a grid. GroupName selects the errors whose Kind.Message
 * matches it exactly. View supplies the grid whose ItemsSource holds those errors. Both must be
 * set for the icon to change.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Grid;
using Microsoft.Xaml.Behaviors;
using Soltenor.Presentation.CustomControls;

namespace Soltenor.Presentation.UI.Behaviours
{
    public class IgnoreGroupButtonBehavior : Behavior<ImageButton>
    {
        public static DependencyProperty GroupNameProperty =
            DependencyProperty.RegisterAttached("GroupName", typeof(string), typeof(IgnoreGroupButtonBehavior));

        public string GroupName
        {
            get => (string) GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

        public static DependencyProperty ViewProperty =
            DependencyProperty.RegisterAttached("View", typeof(GridViewBase), typeof(IgnoreGroupButtonBehavior)
            );

        public GridViewBase View
        {
            get => (GridViewBase) GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        protected override void OnAttached() =>
            AssociatedObject.Click += (o, e) => { ChangeIcon(); };

        /// <summary>
        /// Example: a group of three errors with two ignored gets the unresolved icon. An empty
        /// group passes All and gets the resolved icon.
        /// </summary>
        private void ChangeIcon()
        {
            // Returns early, leaving the icon unchanged, when no view is bound or the group name
            // is null or empty.
            if (View == null || string.IsNullOrEmpty(GroupName))
                return;

            var group = (View.Grid.ItemsSource as System.Collections.Generic.IEnumerable<Core.Checking.Errors.CheckError>)
                .Where(e => e.Kind.Message == GroupName)
                .ToList();

            if (group.All(e => e.IsIgnored))
            {
                AssociatedObject.Icon =
                    new BitmapImage(new System.Uri("pack://application:,,,/Presentation;component/Resources/icons/status-resolved.png",
                        System.UriKind.Absolute));
            }
            else
            {
                AssociatedObject.Icon =
                    new BitmapImage(new System.Uri("pack://application:,,,/Presentation;component/Resources/icons/status-unresolved.png",
                        System.UriKind.Absolute));
            }
        }
    }
}
