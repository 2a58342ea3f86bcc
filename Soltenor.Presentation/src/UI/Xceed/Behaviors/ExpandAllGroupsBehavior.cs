/*
 * Expands every group, at every nesting level, of an Xceed DataGrid when an ExpandAllGroupsMessage
 * names that grid. It mirrors the collapse-all behavior. The event bus comes from the service
 * locator in the constructor. The behavior subscribes when attached and unsubscribes by its own
 * identity when detached.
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
    public class ExpandAllGroupsBehavior : Behavior<DataGridControl>
    {
        private readonly IEventBus _eventBus;
        public ExpandAllGroupsBehavior()
        {
            _eventBus = ServiceLocator.Current.GetInstance<IEventBus>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _eventBus.Subscribe<ExpandAllGroupsMessage>(this, ExpandAllGroups);
        }
        protected override void OnDetaching()
        {
            _eventBus.Unsubscribe<ExpandAllGroupsMessage>(this);
            base.OnDetaching();
        }

        private void ExpandAllGroups(ExpandAllGroupsMessage message)
        {
            // Only a grid whose Name equals the message's GridName and that has an ItemsSource
            // reacts to the message.
            if (AssociatedObject.Name == message.GridName && AssociatedObject.ItemsSource != null)
            {
                ExpandAll(null);
            }
        }

        /// <summary>
        /// A null argument starts at the top-level groups; a group argument walks that group's
        /// children.
        /// </summary>
        private void ExpandAll(CollectionViewGroup inputGroup)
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
                    // Each parent is expanded before its children are visited. The recursion stops
                    // at bottom-level groups, whose items are data rows and are not cast to
                    // CollectionViewGroup.
                    AssociatedObject.ExpandGroup(group);
                    if (!group.IsBottomLevel)
                    {
                        ExpandAll(group);
                    }
                }
            }
        }
    }
}
