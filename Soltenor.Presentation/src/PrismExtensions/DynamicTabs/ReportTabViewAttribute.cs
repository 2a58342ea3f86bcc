/*
 * Class attribute that exports a view as IBaseTabView with RegionName metadata fixed to
 * "ReportTabs", matching RegionNames.ReportTabs, so the tab behaviors place it in that region.
 */
using System.ComponentModel.Composition;

namespace Soltenor.Presentation.PrismExtensions.DynamicTabs
{
    [MetadataAttribute, System.AttributeUsage(System.AttributeTargets.Class
                                               , AllowMultiple = false)]
    public sealed class ReportTabViewAttribute : ExportAttribute, IDynamicView
    {
        public ReportTabViewAttribute()
            : base(typeof(IBaseTabView)) {}

        public string RegionName => "ReportTabs";
    }
}
