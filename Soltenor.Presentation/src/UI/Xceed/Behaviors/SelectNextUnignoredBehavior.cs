/*
 * Moves the grid selection when an error's ignore state changes, driven by single-error and
 * group-ignore messages. If the error is not ignored, or nothing is selected, the view is made to
 * re-apply its rules to that error and the selection is restored by index. If the error is
 * ignored, the code searches forward from it for the first unignored error, wrapping to the start,
 * and selects that error. Exceptions are logged rather than thrown back to the bus.
 */
using System;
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
  // Behavior that attaches to DataGridControl and listens for error change messages to select the next unignored error
  public class SelectNextUnignoredBehavior: Behavior<DataGridControl>
  {
    private readonly IEventBus _eventBus;

    // Constructor
    public SelectNextUnignoredBehavior()
    {
      _eventBus = ServiceLocator
        .Current
        .GetInstance<IEventBus>();
    }

    // Attach to DataGridControl and subscribe to error change messages
    protected override void OnAttached()
    {
      base.OnAttached();
      // A group message contributes only its last changed error to the same handler.
      _eventBus.Subscribe<ErrorChangeMessage>(this, 
                                              m => ChangeSelectedError(m.ChangedError));
      _eventBus.Subscribe<GroupIgnoreMessage>(this, 
                                              m => ChangeSelectedError(m.LastChangedError));
    }

    // Unsubscribe from events
    protected override void OnDetaching()
    {
      _eventBus.UnsubscribeAll(this);
      base.OnDetaching();
    }

    // Handle selection change with exception logging
    void ChangeSelectedError(CheckError error)
    {
      try
      {
        ChangeSelectedErrorCore(error);
      }
      catch (Exception ex)
      {
        CrashFileLogger.LogToFile(ex, "SelectNextUnignoredBehavior.ChangeSelectedError");
      }
    }

    // Move selection to the next unignored error or next item
    void ChangeSelectedErrorCore(CheckError error)
    {
      var view = AssociatedObject.ItemsSource as DataGridCollectionView;
      if (view == null)
        return;

      // IsInstanceOfType is false for a null error, so null errors stop here too.
      if (view.ItemType == null || !view.ItemType.IsInstanceOfType(error))
        return;

      if (view.IndexOf(error) < 0)
      {
        return;
      }

      if (!error.IsIgnored ||
          AssociatedObject.SelectedItem == null)
      {
        // The index is read before the rules are re-applied, because that step may move or drop
        // rows.
        var index = AssociatedObject.SelectedIndex;

        ReapplyViewRules(view, error);

        if (!error.IsIgnored) {
          AssociatedObject.Focus();
          // If the row at the end left the view, the index steps back; for example, index 3 with
          // Count now 3 becomes 2.
          index = index < view.Count ? index : index - 1;
          AssociatedObject.SelectedIndex = index;
        }
        return;
      }

      var itemsCount = view.Count;
      var errorIndex = view.IndexOf(error);

      CheckError nextUnignoredError = null;
      // The forward search starts after the error; for example, with 5 items and the error at 3,
      // item 4 is checked first, then items 0 to 2.
      for (var i = errorIndex + 1; i < itemsCount; i++)
      {
        var nextError = view.GetItemAt(i) as CheckError;
        if (nextError != null && !nextError.IsIgnored)
        {
          nextUnignoredError = nextError;
          break;
        }
      }

      if (nextUnignoredError == null)
      {
        for (var i = 0; i < errorIndex; i++)
        {
          var nextError = view.GetItemAt(i) as CheckError;
          if (nextError != null && !nextError.IsIgnored)
          {
            nextUnignoredError = nextError;
            break;
          }
        }
      }

      // If every error is ignored, the selection and the view are left as they are.
      if (nextUnignoredError == null)
        return;

      ReapplyViewRules(view, error);

      // Current and selected items are set to the same error.
      AssociatedObject.CurrentItem = AssociatedObject.SelectedItem = nextUnignoredError;
    }

    // Reapply view rules after editing and refresh the distinct values of the ignore field
    static void ReapplyViewRules(DataGridCollectionView collectionView, CheckError error)
    {
      // A pending edit is committed first so that beginning an edit on this error does not collide
      // with it.
      if (collectionView.IsEditingItem)
        collectionView.CommitEdit();
      
      collectionView.EditItem(error);
      collectionView.CommitEdit();
      
      try
      {
        // Failure here is logged only, so the selection change still completes.
        collectionView.RefreshDistinctValuesForFieldName("IsIgnored");
      }
      catch (Exception ex)
      {
        CrashFileLogger.LogToFile(ex, "SelectNextUnignoredBehavior.RefreshDistinctValues");
      }
    }
  }
}
