/*
 * Returns the first item at or after the grid's first selected row, in row-handle order, that
 * meets a condition. With no selection it returns null. With no match it falls back to the item at
 * the lowest row handle, ignoring the condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.Extensions
{
    public static class GridControlExtensions
    {
        public static T GetNextItem<T>(this GridControl grid) where T : class
        {
            return grid.GetNextItem<T>(x => true);
        }

        public static T GetNextItem<T>(this GridControl grid, Func<T, bool> condition) where T : class
        {
            if (!(grid.ItemsSource is IEnumerable<T> items))
                return default(T);
            var list = items.ToList();
            if (list.Count == 0)
                return default(T);
            // Row handles for every list item, sorted ascending so Skip walks rows in handle
            // order.
            var indexes = Enumerable.Range(0, list.Count).Select(grid.GetRowHandleByListIndex).ToList().OrderBy(x => x).ToList();

            var first = Enumerable.DefaultIfEmpty(grid.GetSelectedRowHandles(), -1).First();
            if (first < 0)
                return default(T);

            // The selected row itself is included; if its handle is absent, IndexOf gives -1 and
            // Skip starts from the first handle.
            var index = indexes.IndexOf(first);

            T target = indexes.Skip(index).Select(h => new { handle = h, index = grid.GetListIndexByRowHandle(h) })
                .Where(a => a.index >= 0 && a.index < list.Count && condition(list[a.index]))
                .Select(a => list[a.index])
                .FirstOrDefault();

            if (target == null)
            {
                if (indexes.First() >= 0)
                    target = list[grid.GetListIndexByRowHandle(indexes.First())];
            }
            return target;
        }
    }
}
