/*
 * Supplies the data grid's detail rows: a ConsistencyError parent yields its InconsistencyUnits,
 * and any other parent item, null included, yields an empty sequence.
 */
using System.Collections;
using System.Linq;
using Xceed.Wpf.DataGrid;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Consistency
{
    public class ConsistencyDetailDescription : DataGridDetailDescription
    {
        protected override IEnumerable GetDetailsForParentItem(DataGridCollectionViewBase parentCollectionView, object parentItem)
        {
            var error = parentItem as ConsistencyError;

            if (error == null)
            {
                return Enumerable.Empty<Core.Segments.ConsistencyTuViewModel>();
            }

            return error.InconsistencyUnits;
        }
    }
}
