/*
 * Declares the ribbon group on the Editor's Review tab, tied to the editor view. The four Editor
 * actions join it through their ActionLayout type and are ordered by their slot numbers.
 */
using Soltenor.Plugin.Ribbon.Actions.Editor;

namespace Soltenor.Plugin.Ribbon.TabRibbons
{
    [Sdl.Desktop.IntegrationApi.Extensions.RibbonGroup("SoltenorEditorRibbonGroup",
        Name = "RibbonTitle",
        Description = "RibbonTitle",
        ContextByType = typeof(Sdl.TranslationStudioAutomation.IntegrationApi.EditorController))]
    [Sdl.Desktop.IntegrationApi.Extensions.RibbonGroupLayout(
        LocationByType =
            typeof(Sdl.TranslationStudioAutomation.IntegrationApi.Presentation.DefaultLocations
                .TranslationStudioDefaultRibbonTabs.EditorReviewRibbonTabLocation))]
    public class SoltenorEditorRibbonGroup : Sdl.Desktop.IntegrationApi.AbstractRibbonGroup
    {
    }
}
