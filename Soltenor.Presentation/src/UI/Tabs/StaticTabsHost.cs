/*
 * Appends each view as a tab item in the order given, then selects the first tab whenever the
 * control holds any item afterwards.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Core;

namespace Soltenor.Presentation.UI.Tabs
{
    public static class StaticTabsHost
    {
        public static void Populate(DXTabControl tabControl, IEnumerable<object> orderedViews)
        {
            foreach (var view in orderedViews)
                tabControl.Items.Add(view);

            if (tabControl.Items.Count > 0)
                tabControl.SelectedIndex = 0;
        }
    }
}
