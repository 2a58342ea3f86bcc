/*
 * A report window exposing its own region manager and an Activate call.
 */
using Microsoft.Practices.Prism.Regions;
using Soltenor.Presentation.Report.ViewModels;

namespace Soltenor.Presentation.Report.ViewModels
{
    public interface IReportWindow
    {
        IRegionManager RegionManager { get; }

        void Activate();
    }
}
