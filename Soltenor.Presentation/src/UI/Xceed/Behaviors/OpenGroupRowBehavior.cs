/*
 * Expands the group that holds a row newly added to an Xceed DataGrid's selection, so the selected
 * row is visible. Selection changes that only remove rows are ignored.
 */
using System.Linq;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
    public class OpenGroupRowBehavior : Behavior<DataGridControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, DataGridSelectionChangedEventArgs args)
        {
            // Only the first selection range with added items is used, and only its first added
            // item, so a multi-row selection expands a single group.
            SelectionInfo addedItemsInfo = args.SelectionInfos.FirstOrDefault(e => e.AddedItems.Any());

            if (addedItemsInfo == null)
            {
                return;
            }

            try
            {
                // Any exception from the group lookup or the expansion is swallowed, which leaves
                // the grid's group state as it was.
                CollectionViewGroup group = AssociatedObject.GetParentGroupFromItem(addedItemsInfo.AddedItems.First());

                if (group == null)
                {
                    return;
                }

                AssociatedObject.ExpandGroup(group);
            }
            catch { }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
            base.OnDetaching();
        }
    }
}
