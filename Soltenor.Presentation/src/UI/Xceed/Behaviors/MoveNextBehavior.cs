/*
 * Keeps the grid's current and selected error row in place while an error store is updated. The
 * behavior reacts to three event-bus messages: at the start of an update it pins CurrentItem to
 * the selected row, before each removal it moves current off the error being removed, and at the
 * end it clamps the position into range and selects it by index. Each handler re-queues itself on
 * the application dispatcher when called off the UI thread. Each handler also ignores messages
 * whose ErrorType differs from the full name of the view's item type. SourceView is cached lazily
 * and the cache is cleared whenever ItemsSource changes.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Messages.Errors;
using Soltenor.Core.Messaging;
using Soltenor.Utilities.Logs;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
  // Behavior that attaches to DataGridControl and keeps current errors present during rechecks
  public class MoveNextBehavior: Behavior<DataGridControl>
  {
    /// <summary>
    /// Subscriptions are keyed by this instance, so OnDetaching drops all of them with one
    /// UnsubscribeAll call.
    /// </summary>
    private readonly IEventBus _eventBus;

    private DataGridCollectionView _sourceView;
    // Gets the source view
    public DataGridCollectionView SourceView
    {
      get { 
        // A failed cast yields null, and null is not cached, so every access tries the cast again.
        return _sourceView ?? (_sourceView = AssociatedObject.ItemsSource as DataGridCollectionView); 
      }
    }

    public MoveNextBehavior()
    {
      _eventBus = ServiceLocator
        .Current
        .GetInstance<IEventBus>();
    }
    
    // Attach to DataGridControl and subscribe to error storage messages
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.ItemsSourceChangeCompleted += OnSourceCollectionChanged;

      _eventBus.Subscribe<BeginUpdatingErrorStorageMessage>(this, ProcessBeginUpdatingErrorStorage);
      _eventBus.Subscribe<BeforeRemovingErrorMessage>(this, ProcessBeforeRemovingError);
      _eventBus.Subscribe<EndUpdatingErrorStorageMessage>(this, ProcessEndUpdatingErrorStorage);
    }

    // Handle source collection changes
    void OnSourceCollectionChanged(object sender, EventArgs args)
    {
      // The cache is cleared before SourceView is read so the getter picks up the new ItemsSource.
      _sourceView = null;
      
      if (AssociatedObject == null || SourceView == null)
        return;

      if (!(SourceView.SourceCollection is INotifyCollectionChanged))
        return;

      // The view is refreshed and moved to its first row, then the selection is set to follow the
      // grid's current row.
      SourceView.Refresh();
      SourceView.MoveCurrentToFirst();
      AssociatedObject.SelectedItem = AssociatedObject.CurrentItem;
    }
    
    void ProcessBeginUpdatingErrorStorage(BeginUpdatingErrorStorageMessage message)
    {
      var dispatcher = System.Windows.Application.Current?.Dispatcher;
      if (dispatcher == null)
        return;
      // Off the UI thread, the handler queues itself with BeginInvoke and returns, so the
      // publisher does not wait for this work.
      if (!dispatcher.CheckAccess())
      {
        dispatcher.BeginInvoke((Action)(() => ProcessBeginUpdatingErrorStorage(message)));
        return;
      }

      if (AssociatedObject == null || SourceView == null || SourceView.SourceItems == null)
        return;
      
      if (!AssociatedObject.IsVisible)
        return;
      
      if (SourceView.Count == 0)
        return;

      // Each grid shows one error type; for example, a message for another type leaves this grid
      // untouched.
      if (SourceView.ItemType.FullName != message.ErrorType)
        return;

      try
      {
        // When a ConsistencyError grid has no selection, the parent item of the current context
        // becomes the selection.
        if (AssociatedObject.SelectedItem == null &&
            message.ErrorType == "Soltenor.Core.Checking.Errors.ConsistencyError")
        {
          AssociatedObject.SelectedItem = AssociatedObject.CurrentContext.ParentItem;
        }
      
        // Pinning CurrentItem to the selection gives the removal and end handlers a position to
        // work from.
        AssociatedObject.CurrentItem = AssociatedObject.SelectedItem;
      }
      catch (Exception ex)
      {
        CrashFileLogger.LogToFile(ex, "MoveNextBehavior.ProcessBeginUpdatingErrorStorage.SetCurrent");
      }
    }
    
    // Handle error removal before it happens
    void ProcessBeforeRemovingError(BeforeRemovingErrorMessage message)
    {
      var dispatcher = System.Windows.Application.Current?.Dispatcher;
      if (dispatcher == null)
        return;
      if (!dispatcher.CheckAccess())
      {
        dispatcher.BeginInvoke((Action)(() => ProcessBeforeRemovingError(message)));
        return;
      }

      if (AssociatedObject == null || SourceView == null || SourceView.SourceItems == null)
        return;

      // With zero or one row there is no neighbour to move to, so the selection is cleared; this
      // runs before the type check and so applies to any error type.
      if (SourceView.Count < 2)
      {
        AssociatedObject.SelectedItem = null;
        return;
      }

      if (SourceView.ItemType.FullName != message.ErrorType)
        return;

      if (!message.Error.Equals(SourceView.CurrentItem))
        return;

      // With Count 5, position 4 (the last row) moves to 3, while position 2 moves to 3.
      if (SourceView.CurrentPosition == SourceView.Count - 1)
      {
        SourceView.MoveCurrentToPrevious();
      }
      else
      {
        SourceView.MoveCurrentToNext();
      }
    }

    // Handle error storage update completion
    void ProcessEndUpdatingErrorStorage(EndUpdatingErrorStorageMessage message)
    {
      var dispatcher = System.Windows.Application.Current?.Dispatcher;
      if (dispatcher == null)
        return;
      if (!dispatcher.CheckAccess())
      {
        dispatcher.BeginInvoke((Action)(() => ProcessEndUpdatingErrorStorage(message)));
        return;
      }

      if (AssociatedObject == null || SourceView == null || SourceView.SourceItems == null)
        return;
      
      if (SourceView.Count == 0)
      {
        AssociatedObject.SelectedItem = null;
        return;
      }

      if (SourceView.ItemType.FullName != message.ErrorType)
        return;

      try
      {
        var collectionCount = SourceView.Count;

        if (collectionCount == 0)
        {
          AssociatedObject.SelectedItem = null;
          return;
        }

        // After removals, the position can lie past the end; for example, Count 3 with position 3
        // is moved to 2.
        if (SourceView.CurrentPosition >= collectionCount)
        {
          SourceView.MoveCurrentToPosition(collectionCount - 1);
        }

        // The selection follows the clamped current position by index.
        AssociatedObject.SelectedIndex = SourceView.CurrentPosition;
      }
      catch (Exception ex)
      {
        CrashFileLogger.LogToFile(ex, "MoveNextBehavior.ProcessEndUpdatingErrorStorage.Refresh");
      }
    }
    
    // Unsubscribe from events
    protected override void OnDetaching()
    {
      _eventBus.UnsubscribeAll(this);

      AssociatedObject.ItemsSourceChangeCompleted -= OnSourceCollectionChanged;

      if (SourceView == null)
        return;

      SourceView.DetachFromSourceCollection();
      base.OnDetaching();
    }
  }
}
