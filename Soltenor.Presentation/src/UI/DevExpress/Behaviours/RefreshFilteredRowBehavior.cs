/*
 * Redraws a single grid row when an error-change message arrives on the event bus, using the
 * message's list index to find the row.
 */
using DevExpress.Xpf.Grid;
using CommonServiceLocator;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messaging;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class RefreshFilteredRowBehavior : Microsoft.Xaml.Behaviors.Behavior<GridControl>
{
    private readonly IEventBus _eventBus;

    public RefreshFilteredRowBehavior()
    {
        // The event bus is resolved from the service locator at construction, so the locator must
        // be set up before XAML creates this behavior.
        _eventBus = ServiceLocator.Current.GetInstance<IEventBus>();
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        _eventBus.Subscribe<ErrorChangeMessage>(this, ErrorChanged);
    }

    protected override void OnDetaching()
    {
        _eventBus.Unsubscribe<ErrorChangeMessage>(this);
        base.OnDetaching();
    }

    private void ErrorChanged(ErrorChangeMessage message)
    {
        // The list index is turned into a row handle first, because sorting, filtering and
        // grouping make the two differ.
        var row = AssociatedObject.GetRowHandleByListIndex(message.Index);
        AssociatedObject.RefreshRow(row);
    }
}
