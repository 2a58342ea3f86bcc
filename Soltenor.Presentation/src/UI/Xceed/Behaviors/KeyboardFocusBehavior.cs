/*
 * Moves keyboard focus to the attached Xceed DataGrid each time a SegmentEditorUpdateMessage is
 * published. It subscribes on attach and unsubscribes on detach. No grid filter is applied, so
 * every attached grid calls Focus.
 */
using Microsoft.Xaml.Behaviors;
using CommonServiceLocator;
using Soltenor.Core.Messages.Segments;
using Soltenor.Core.Messaging;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
    public class KeyboardFocusBehavior : Behavior<DataGridControl>
    {
        private readonly IEventBus _eventBus;

        public KeyboardFocusBehavior()
        {
            _eventBus = ServiceLocator.Current.GetInstance<IEventBus>();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _eventBus.Subscribe<SegmentEditorUpdateMessage>(this,
               m => AssociatedObject.Focus());
        }

        protected override void OnDetaching()
        {
            _eventBus.Unsubscribe<SegmentEditorUpdateMessage>(this);
            base.OnDetaching();
        }
    }
}
