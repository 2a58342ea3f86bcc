/*
 * Closes the attached window when Escape is pressed. It listens to PreviewKeyDown because that
 * tunnelling event reaches the window before the focused child.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Soltenor.Presentation.UI.Behaviours
{
    public class CloseOnEscBehaviour : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnPreviewKeyDown;
        }

        private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {

                AssociatedObject.Close();
            }
        }
    }
}
