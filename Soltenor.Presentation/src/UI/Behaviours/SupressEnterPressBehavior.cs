/*
 * Swallows the Return key on the attached control by marking its PreviewKeyDown as handled, so
 * ordinary KeyDown handlers beneath never see Enter. Other keys pass through.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Soltenor.Presentation.UI.Behaviours
{
    public class SupressEnterPressBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewKeyDown += (_, args) =>
                {
                    if (args.Key == Key.Return)
                        args.Handled = true;
                };
        }
    }
}
