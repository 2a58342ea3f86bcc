/*
 * Persists a GridControl's layout through IGridLayoutSettings under the grid's Name. The stored
 * layout is restored on the first Loaded, and later changes are saved. A save is triggered by each
 * column's header width, visible index, group index or visibility changing, and by columns being
 * added or removed. Filter changes also trigger a save when OnGridLoaded has hooked them.
 * OnLayoutChanged merges bursts of events using _raisedEventCount and _locked, and SaveLayout
 * takes at least 1.5 seconds, so a run of changes produces few writes and the last write reflects
 * the final state.
 */
using DevExpress.Xpf.Grid;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Resources;
using Soltenor.Utilities.Logs;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

using Search = Soltenor.Presentation.Resources.Search;

public class SerializableGridLayoutBehavior : Behavior<GridControl>
{
    private readonly IGridLayoutSettings _gridLayoutService;
    /// <summary>
    /// Counts events that no save has covered yet; _locked is true while the save loop runs.
    /// </summary>
    private int _raisedEventCount;
    private bool _locked;

    public SerializableGridLayoutBehavior() =>
        _gridLayoutService = ServiceLocator.Current.GetInstance<IGridLayoutSettings>();

    private void RestoreLayout()
    {
        // A null stream means no layout is stored under this grid name.
        using var layoutData = _gridLayoutService.RestoreLayout(AssociatedObject.Name);
        if (layoutData == null)
        {
            return;
        }

        try
        {
            AssociatedObject.RestoreLayoutFromStream(layoutData);
            // Clears any filter carried in the restored layout, so a restored grid opens
            // unfiltered.
            AssociatedObject.FilterString = string.Empty;
            if (AssociatedObject.TotalSummary.Count != 0)
            {
                AssociatedObject.TotalSummary[0].DisplayFormat = Search.TotalFormatString;
            }
        }
        catch
        {
            // A layout that fails to restore is deleted, so the next load starts from the default
            // layout instead of failing again.
            _gridLayoutService.RemoveLayoutData(AssociatedObject.Name);
        }
    }

    // The 1.5s delay ensures the last event in a burst is the saved state.
    private async Task SaveLayout()
    {
        if (AssociatedObject == null)
        {
            return;
        }

        using var layoutData = new MemoryStream();
        // The layout is captured before the await, so it reflects the grid as it was when this
        // save began.
        AssociatedObject.SaveLayoutToStream(layoutData);

        await Task.WhenAll(
            _gridLayoutService.SaveLayoutAsync(AssociatedObject.Name, layoutData.ToArray()),
            Task.Delay(1500));
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.Loaded += OnLayoutRestore;
        // If columns already exist at attach time they are hooked now; otherwise hooking waits for
        // Loaded.
        if (AssociatedObject.Columns.Count != 0)
        {
            SubscribeColumns();
        }
        else
        {
            AssociatedObject.Loaded += OnGridLoaded;
        }
    }

    protected override void OnDetaching()
    {
        UnSubscribeColumns();
        AssociatedObject.Loaded -= OnGridLoaded;

        base.OnDetaching();
    }

    /// <summary>
    /// These descriptors cover the four column properties whose changes trigger a save.
    /// </summary>
    private static DependencyPropertyDescriptor ActualWidthDescriptor =>
        DependencyPropertyDescriptor.FromProperty(BaseColumn.ActualHeaderWidthProperty, typeof(GridColumn));

    private static DependencyPropertyDescriptor VisibleIndexDescriptor =>
        DependencyPropertyDescriptor.FromProperty(BaseColumn.VisibleIndexProperty, typeof(GridColumn));

    private static DependencyPropertyDescriptor GroupIndexDescriptor =>
        DependencyPropertyDescriptor.FromProperty(GridColumn.GroupIndexProperty, typeof(GridColumn));

    private static DependencyPropertyDescriptor VisibleDescriptor =>
        DependencyPropertyDescriptor.FromProperty(BaseColumn.VisibleProperty, typeof(GridColumn));

    #region event helpers

    private async void OnLayoutChanged(object sender, EventArgs e)
    {
        // Example: an event starts the loop with a count of 1, and four more arrive during the
        // save, raising the count to 5. After the save 5 - 1 = 4 remains, so one more save runs,
        // captures the final state, and leaves 0.
        _raisedEventCount++;
        // The handlers and the await continuations run on the UI thread, so the flag and counter
        // need no locking. Events that arrive while a save runs only raise the count.
        if (!_locked)
        {
            _locked = true;
            try
            {
                while (_raisedEventCount > 0)
                {
                    var eventCountStep = _raisedEventCount;
                    await SaveLayout();
                    _raisedEventCount -= eventCountStep;
                }
            }
            catch (Exception ex)
            {
                // If a save fails, the uncovered count is kept, so the next event starts a save
                // that also covers the earlier events.
                ServiceLocator.Current.GetInstance<ILogger>().Error(ex);
            }
            finally
            {
                _locked = false;
            }
        }
    }

    private void OnLayoutRestore(object sender, EventArgs e)
    {
        RestoreLayout();
        // The handler is removed after the first run, so Loaded firing again later does not
        // overwrite the layout the user has changed.
        AssociatedObject.Loaded -= OnLayoutRestore;
    }

    private void OnGridLoaded(object sender, RoutedEventArgs e)
    {
        SubscribeColumns();

        AssociatedObject.Columns.CollectionChanged += ColumnsCollectionChanged;
        AssociatedObject.FilterChanged += OnLayoutChanged;
    }

    private void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Adding or removing columns is itself a layout change, so it triggers a save before the
        // per-column hooks are updated.
        if (e.NewItems is not null || e.OldItems is not null)
        {
            OnLayoutChanged(sender, e);
        }

        if (e.OldItems is not null)
        {
            foreach (GridColumn oldItem in e.OldItems)
            {
                UnSubscribeColumn(oldItem);
            }
        }

        if (e.NewItems is not null)
        {
            foreach (GridColumn newItem in e.NewItems)
            {
                SubscribeColumn(newItem);
            }
        }
    }

    private void SubscribeColumns()
    {
        AssociatedObject.Columns.CollectionChanged += ColumnsCollectionChanged;

        foreach (var column in AssociatedObject.Columns)
        {
            SubscribeColumn(column);
        }
    }

    private void UnSubscribeColumns()
    {
        AssociatedObject.Columns.CollectionChanged -= ColumnsCollectionChanged;

        foreach (var column in AssociatedObject.Columns)
        {
            UnSubscribeColumn(column);
        }
    }

    private void SubscribeColumn(GridColumn column)
    {
        ActualWidthDescriptor.AddValueChanged(column, OnLayoutChanged);
        VisibleIndexDescriptor.AddValueChanged(column, OnLayoutChanged);
        GroupIndexDescriptor.AddValueChanged(column, OnLayoutChanged);
        VisibleDescriptor.AddValueChanged(column, OnLayoutChanged);
    }

    private void UnSubscribeColumn(GridColumn column)
    {
        ActualWidthDescriptor.RemoveValueChanged(column, OnLayoutChanged);
        VisibleIndexDescriptor.RemoveValueChanged(column, OnLayoutChanged);
        GroupIndexDescriptor.RemoveValueChanged(column, OnLayoutChanged);
        VisibleDescriptor.RemoveValueChanged(column, OnLayoutChanged);
    }

    #endregion
}
