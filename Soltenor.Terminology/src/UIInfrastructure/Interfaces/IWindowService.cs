/*
 * Contract for opening terminology windows: the word forms editor, and a glossary column selection
 * window built from headers, preview rows, an import mode and optional starting mappings, which
 * default to null.
 */
using System.Collections.Generic;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Domain.Glossaries;
using Soltenor.Terminology.Views.Settings;

namespace Soltenor.Terminology.UIInfrastructure.Interfaces
{
    public interface IWindowService
    {
        void ShowWordFormsEditor();
        SelectGlossaryColumnsWindow GetSelectGlossaryColumnsWindow(
            List<string> columnsHeaders,
            IEnumerable<IEnumerable<string>> previewItems,
            ImportGlossaryMode mode,
            List<GlossaryColumnsMappingModel> initialMappings = null);
    }
}
