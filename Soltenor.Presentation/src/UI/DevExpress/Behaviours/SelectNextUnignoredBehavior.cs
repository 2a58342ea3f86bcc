/*
 * When the event bus reports that a CheckError has become ignored, moves the grid's selection and
 * current item to a CheckError that is not ignored, as returned by GetNextItem. The bus
 * subscription, keyed by this behavior, is made on attach and removed on detach.
 */
using DevExpress.Xpf.Grid;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.Extensions;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class SelectNextUnignoredBehavior : Behavior<GridControl>
{
    private readonly IEventBus _eventBus;

    /// <summary>
    /// The bus is resolved through ServiceLocator in the constructor, so the locator must be
    /// configured before the behavior is created.
    /// </summary>
    public SelectNextUnignoredBehavior() =>
        _eventBus = ServiceLocator.Current.GetInstance<IEventBus>();

    protected override void OnAttached()
    {
        base.OnAttached();
        _eventBus.Subscribe<ErrorChangeMessage>(
            this,
            ErrorChanged);
    }

    protected override void OnDetaching()
    {
        _eventBus.Unsubscribe<ErrorChangeMessage>(this);
        base.OnDetaching();
    }

    private void ErrorChanged(ErrorChangeMessage message)
    {
        if (!message.ChangedError.IsIgnored)
        {
            return;
        }

        var unignored = AssociatedObject.GetNextItem<CheckError>(e => !e.IsIgnored);
        if (unignored == null)
        {
            return;
        }
        SelectItem(unignored);
    }

    private void SelectItem(object item)
    {
        AssociatedObject.SelectedItems.Clear();
        // Setting null first makes the next assignment a real change even when the item was
        // already selected.
        AssociatedObject.SelectedItem = null;
        AssociatedObject.SelectedItem = item;
        AssociatedObject.CurrentItem = item;
    }
}
