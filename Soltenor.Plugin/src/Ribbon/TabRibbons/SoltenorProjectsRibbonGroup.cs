/*
 * Declares the Home tab ribbon group tied to the Projects view. The four Projects actions join it
 * through their ActionLayout type and are ordered by slot.
 */
namespace Soltenor.Plugin.Ribbon.TabRibbons
{
    [Sdl.Desktop.IntegrationApi.Extensions.RibbonGroup("SoltenorProjectsRibbonGroup",
        Name = "RibbonTitle",
        Description = "RibbonTitle",
        ContextByType = typeof(Sdl.TranslationStudioAutomation.IntegrationApi.ProjectsController))]
    [Sdl.Desktop.IntegrationApi.Extensions.RibbonGroupLayout(
        LocationByType =
            typeof(Sdl.TranslationStudioAutomation.IntegrationApi.Presentation.DefaultLocations
                .TranslationStudioDefaultRibbonTabs.HomeRibbonTabLocation))]
    public class SoltenorProjectsRibbonGroup : Sdl.Desktop.IntegrationApi.AbstractRibbonGroup
    {
    }
}
