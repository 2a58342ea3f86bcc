/*
 * Declares the Home tab ribbon group tied to the Files view. The four Files actions join it
 * through their ActionLayout type and are ordered by slot.
 */
namespace Soltenor.Plugin.Ribbon.TabRibbons
{
    [Sdl.Desktop.IntegrationApi.Extensions.RibbonGroup("SoltenorFilesRibbonGroup",
        Name = "RibbonTitle",
        Description = "RibbonTitle",
        ContextByType = typeof(Sdl.TranslationStudioAutomation.IntegrationApi.FilesController))]
    [Sdl.Desktop.IntegrationApi.Extensions.RibbonGroupLayout(
        LocationByType =
            typeof(Sdl.TranslationStudioAutomation.IntegrationApi.Presentation.DefaultLocations
                .TranslationStudioDefaultRibbonTabs.HomeRibbonTabLocation))]
    public class SoltenorFilesRibbonGroup : Sdl.Desktop.IntegrationApi.AbstractRibbonGroup
    {
    }
}
