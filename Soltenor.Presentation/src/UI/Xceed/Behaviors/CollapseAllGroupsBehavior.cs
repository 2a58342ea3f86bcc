/*
 * Collapses every group, at every nesting level, of an Xceed DataGrid when a
 * CollapseAllGroupsMessage names that grid. The event bus is fetched from the service locator in
 * the constructor, so the locator must be set up before the behavior is created. The behavior
 * subscribes when it is attached and unsubscribes by its own identity when it is detached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;
using CommonServiceLocator;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messaging;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
    public class CollapseAllGroupsBehavior : Behavior<DataGridControl>
    {
        private readonly IEventBus _eventBus;

        public CollapseAllGroupsBehavior()
        {
            _eventBus = ServiceLocator.Current.GetInstance<IEventBus>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _eventBus.Subscribe<CollapseAllGroupsMessage>(this, CollapseAllGroups);
        }

        protected override void OnDetaching()
        {
            _eventBus.Unsubscribe<CollapseAllGroupsMessage>(this);
            base.OnDetaching();
        }

        private void CollapseAllGroups(CollapseAllGroupsMessage message)
        {
            // The grid's Name must equal the message's GridName, so one message reaches only the
            // grid it targets. A grid with no ItemsSource is skipped.
            if (AssociatedObject.Name == message.GridName && AssociatedObject.ItemsSource != null)
            {
                CollapseAll(null);
            }
        }

        /// <summary>
        /// A null argument means start from the grid's top-level groups. Any other group means
        /// recurse into that group's children.
        /// </summary>
        private void CollapseAll(CollectionViewGroup inputGroup)
        {
            IList<object> groups = null;
            if (inputGroup == null)
            {
                if (AssociatedObject.Items.Groups != null)
                {
                    groups = AssociatedObject.Items.Groups;
                }
            }
            else
            {
                groups = inputGroup.GetItems();
            }

            if (groups != null)
            {
                foreach (CollectionViewGroup group in groups)
                {
                    // Each parent is collapsed before its subgroups are visited. IsBottomLevel
                    // stops the recursion where the children are data items rather than groups.
                    AssociatedObject.CollapseGroup(group);
                    if (!group.IsBottomLevel)
                    {
                        CollapseAll(group);
                    }
                }
            }
        }
    }
}
