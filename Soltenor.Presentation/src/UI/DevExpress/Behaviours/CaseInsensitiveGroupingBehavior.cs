/*
 * Makes grid grouping ignore case by comparing each pair of group values through their string
 * forms with the invariant culture, so "Apple" and "apple" compare as 0 and fall into one group.
 */
using System;
using DevExpress.Xpf.Grid;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

public class CaseInsensitiveGroupingBehavior : Microsoft.Xaml.Behaviors.Behavior<GridControl>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.CustomColumnGroup += CaseInsensitiveColumnGroup;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.CustomColumnGroup -= CaseInsensitiveColumnGroup;
        base.OnDetaching();
    }

    private static void CaseInsensitiveColumnGroup(object sender, CustomColumnSortEventArgs args)
    {
        // Null group values compare as null strings, so they sort before other values.
        args.Result = string.Compare(strA: args.Value1?.ToString(), strB: args.Value2?.ToString(), comparisonType: StringComparison.InvariantCultureIgnoreCase);
        // Marks the comparison as done, so the grid uses this result instead of its own.
        args.Handled = true;
    }
}
