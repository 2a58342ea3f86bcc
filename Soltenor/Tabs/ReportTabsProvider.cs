using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Presentation.PrismExtensions.Constants;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Report.PendingChanges;
using Soltenor.Presentation.Search;
using Soltenor.Presentation.UI.Tabs;

namespace Soltenor.Tabs
{
    /// <summary>
    /// The report window's tabs: the report tab of each check part (exported with [ReportTabView]), in
    /// the order of the program's catalog, then search and pending changes.
    /// </summary>
    [Export(typeof(IReportTabsProvider))]
    public class ReportTabsProvider : IReportTabsProvider
    {
        private readonly IBaseTabView[] _views;

        [ImportingConstructor]
        public ReportTabsProvider([ImportMany(typeof(IBaseTabView))] IEnumerable<Lazy<IBaseTabView, IDynamicView>> checkTabs,
                                  SearchView search,
                                  PendingChangesView pendingChanges)
        {
            _views = checkTabs.Where(t => t.Metadata.RegionName == RegionNames.ReportTabs)
                              .Select(t => t.Value)
                              .OrderBy(v => ProgramAssemblies.IndexOf(v.GetType().Assembly))
                              .Concat(new IBaseTabView[] { search, pendingChanges })
                              .ToArray();
        }

        public IReadOnlyList<IBaseTabView> GetViews()
        {
            return _views;
        }
    }
}
