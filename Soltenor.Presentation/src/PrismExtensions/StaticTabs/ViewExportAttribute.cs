/*
 * Exports a class as object, optionally under a contract name, with a settable RegionName that
 * acts as IViewRegionRegistration metadata.
 */
using System;
using System.ComponentModel.Composition;

namespace Soltenor.Presentation.PrismExtensions.StaticTabs
{

    [MetadataAttribute, AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewExportAttribute : ExportAttribute, IViewRegionRegistration
    {
        public ViewExportAttribute()
            : base(typeof(object)) {}

        public ViewExportAttribute(string viewName)
            : base(viewName, typeof(object)) {}

        public string RegionName { get; set; }
    }
}
