/*
 * Marks a grid cell as invalid with ValidateMessage when the column's Validate event reports a
 * null value or a value whose string form is empty.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Microsoft.Xaml.Behaviors;


namespace Soltenor.Presentation.UI.DevExpress.Behaviours
{
    public class ColumnCanNotBeEmptyBehavior : Behavior<GridColumn>
    {
        public string ValidateMessage { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Validate += ColumnOnValidate;
        }

        private void ColumnOnValidate(object sender, GridCellValidationEventArgs args)
        {
            // Whitespace passes this check, because only null or an empty string from ToString is
            // rejected.
            if (args.Value == null || string.IsNullOrEmpty(args.Value.ToString()))
            {
                args.SetError(ValidateMessage);
            }
        }
    }
}
