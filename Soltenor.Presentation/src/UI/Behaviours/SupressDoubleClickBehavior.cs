/*
 * Marks every preview double-click on the attached control as handled, so ordinary double-click
 * handlers on the control and its children do not receive it.
 */
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Soltenor.Presentation.UI.Behaviours
{
    public class SupressDoubleClickBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseDoubleClick += (_, args) => args.Handled = true;
        }
    }
}
