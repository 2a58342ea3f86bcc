/*
 * Expands the group that holds the first row whenever an Xceed DataGrid receives a new items
 * source, and opens the details of the selected row if the grid has details. The _isFirstLoad flag
 * makes this happen once per source. It is cleared only after a group was actually expanded, so an
 * empty or ungrouped view is tried again on the next change.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using Xceed.Wpf.DataGrid;
using System;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
    public class ExpandFirstGroupRowBehavior : Behavior<DataGridControl>
    {
        private bool _isFirstLoad = true;
        private object _lastItemsSource;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.ItemsSourceChangeCompleted += OnItemsSourceChangeCompleted;
        }

        private void OnLoaded(object sender, EventArgs e)
        {
        }

        private void OnItemsSourceChangeCompleted(object sender, EventArgs e)
        {
            var currentItemsSource = AssociatedObject.ItemsSource;

            // The flag is re-armed only when a different, non-null source replaces the previous
            // one. Example: source A expands its first group; completing A again does nothing;
            // switching to B expands B's first group.
            if (_lastItemsSource != null && _lastItemsSource != currentItemsSource)
            {
                _isFirstLoad = true;
            }

            _lastItemsSource = currentItemsSource;

            if (_isFirstLoad)
            {
                ExpandFirstGroupRow();
            }
        }

        private void ExpandFirstGroupRow()
        {
            var collectionView = AssociatedObject.ItemsSource as DataGridCollectionView;

            if (collectionView == null || collectionView.Count < 1)
            {
                return;
            }

            // Index 0 is the first row in view order, and the group is looked up from that row.
            CollectionViewGroup group = AssociatedObject.GetParentGroupFromItem(collectionView.GetItemAt(0));

            if (group == null)
            {
                return;
            }

            AssociatedObject.ExpandGroup(group);
            _isFirstLoad = false;

            // The details step runs only after a successful group expansion, and only when the
            // grid has details and a row is selected.
            if (!AssociatedObject.HasDetails)
            {
                return;
            }

            if (AssociatedObject.SelectedItem == null)
            {
                return;
            }

            AssociatedObject.ExpandDetails(AssociatedObject.SelectedItem);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.ItemsSourceChangeCompleted -= OnItemsSourceChangeCompleted;
            // Clearing the remembered source means the next attach treats its first source as new.
            // _isFirstLoad keeps whatever value it had.
            _lastItemsSource = null;
            base.OnDetaching();
        }
    }
}
