/*
 * Turns deferred loading on a Tableflow view on or off by row count, enabling it only while the
 * item count is above Threshold. The check runs on attach and again after each items source
 * change, and other view types are left alone.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

namespace Soltenor.Presentation.UI.Xceed.Behaviors;

public class AdaptiveDeferredLoadingBehavior : Behavior<DataGridControl>
{
    /// <summary>
    /// Threshold defaults to 0, so any grid with at least one item turns deferred loading on.
    /// </summary>
    public static readonly DependencyProperty ThresholdProperty =
        DependencyProperty.Register(nameof(Threshold), typeof(int), typeof(AdaptiveDeferredLoadingBehavior), new PropertyMetadata(0));
    public int Threshold { get => (int)GetValue(ThresholdProperty); set => SetValue(ThresholdProperty, value); }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.ItemsSourceChangeCompleted += OnItemsSourceChanged;
        UpdateDeferredLoading();
    }

    protected override void OnDetaching()
    {
        AssociatedObject.ItemsSourceChangeCompleted -= OnItemsSourceChanged;
        base.OnDetaching();
    }

    private void OnItemsSourceChanged(object sender, EventArgs e) => UpdateDeferredLoading();

    private void UpdateDeferredLoading()
    {
        if (AssociatedObject?.View == null) return;
        if (AssociatedObject.View is not TableflowView tableflowView) return;

        var itemCount = GetItemCount();
        // With Threshold 500, 501 items enable deferred loading and 500 items disable it.
        var enableDeferredLoading = itemCount > Threshold;

        if (tableflowView.IsDeferredLoadingEnabled != enableDeferredLoading)
        {
            tableflowView.IsDeferredLoadingEnabled = enableDeferredLoading;
        }
    }

    private int GetItemCount()
    {
        if (AssociatedObject?.ItemsSource == null) return 0;

        // The count of a grid collection view is used first; otherwise the grid's Items count is
        // used, and a grid with no items source counts as 0.
        if (AssociatedObject.ItemsSource is DataGridCollectionView dataGridCollectionView)
        {
            return dataGridCollectionView.Count;
        }

        if (AssociatedObject.Items != null)
        {
            return AssociatedObject.Items.Count;
        }

        return 0;
    }
}
