/*
 * Tools tab view model whose header comes from the Tools resources and which is always visible.
 */
using Soltenor.Presentation.Resources;

namespace Soltenor.Presentation.Report.ViewModels
{
    public class ToolTabViewModel : TabViewModel
    {
        public override string HeaderInfo => Tools.ToolsTabHeader;
        public override bool IsVisible => true;
    }
}
