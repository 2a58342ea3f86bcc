/*
 * Code-behind for NotificationBar; the constructor only loads its markup-defined content.
 */
namespace Soltenor.Presentation.UI.Controls
{
    public partial class NotificationBar
    {
        public NotificationBar()
        {
            InitializeComponent();
        }
    }
}
