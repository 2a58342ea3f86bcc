/*
 * When a GroupIgnoreMessage arrives and the grid's selected CheckError is ignored, collapses that
 * row's group and moves the selection to the next error that is not ignored. The search starts
 * just after the message's LastChangedError in the grid's collection view and wraps around to the
 * top. Unlike the collapse-all and expand-all behaviors, this one checks no grid name, so every
 * attached grid reacts to every message.
 */
using System.Linq;
using System.Windows.Data;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messaging;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
    public class CollapseIgnoredGroupRowBehaviour : Behavior<DataGridControl>
    {
        private readonly IEventBus _eventBus;

        public CollapseIgnoredGroupRowBehaviour()
        {
            _eventBus = ServiceLocator.Current.GetInstance<IEventBus>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _eventBus.Subscribe<GroupIgnoreMessage>(this, ErrorChanged);
        }

        protected override void OnDetaching()
        {
            _eventBus.Unsubscribe<GroupIgnoreMessage>(this);
            base.OnDetaching();
        }

        private void ErrorChanged(GroupIgnoreMessage message)
        {
            if (AssociatedObject.SelectedItem == null)
            {
                return;
            }

            // The direct cast requires the grid's items to be CheckError objects; any other
            // selected type throws here.
            var checkError = (CheckError)AssociatedObject.SelectedItem;

            if (!checkError.IsIgnored)
            {
                return;
            }

            CollectionViewGroup group = AssociatedObject.GetParentGroupFromItem(AssociatedObject.SelectedItem);

            if (group == null)
            {
                return;
            }

            // The group is collapsed before the selection moves, so the newly selected error may
            // sit in another, still expanded group.
            AssociatedObject.CollapseGroup(group);

            var dataView = AssociatedObject.ItemsSource as DataGridCollectionView;

            if (dataView == null)
            {
                return;
            }

            // If LastChangedError is not in the view, IndexOf returns -1. The first loop then
            // scans the whole view, and the wrap loop does not run.
            CheckError nextError = FindNextUnignored(dataView, dataView.IndexOf(message.LastChangedError));

            if (nextError == null)
            {
                return;
            }

            // Nothing is selected here when every row is ignored, so the selection stays on the
            // ignored row.
            AssociatedObject.SelectedItem = nextError;
        }

        // Scan forward from the row that was just ignored, wrapping to the top of the
        // view if nothing unignored remains below.
        private static CheckError FindNextUnignored(DataGridCollectionView view, int index)
        {
            // Example with 5 rows and index 2: the method checks rows 3 and 4, then 0, 1 and 2,
            // and returns the first CheckError that is not ignored.
            int count = view.Count;

            for (int i = index + 1; i < count; i++)
            {
                var candidate = view.GetItemAt(i) as CheckError;
                if (candidate != null && !candidate.IsIgnored)
                {
                    return candidate;
                }
            }

            // Wrap: scan from the top up to and including the ignored row.
            for (int i = 0; i < count && i <= index; i++)
            {
                // Items that are not CheckError objects are skipped rather than causing an
                // exception.
                var candidate = view.GetItemAt(i) as CheckError;
                if (candidate != null && !candidate.IsIgnored)
                {
                    return candidate;
                }
            }

            return null;
        }
    }
}
