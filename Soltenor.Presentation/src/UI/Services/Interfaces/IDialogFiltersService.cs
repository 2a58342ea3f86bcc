/*
 * Supplies file-dialog filter strings for each dialog family: glossary import and export, word
 * forms, report saving, untranslatables, profiles, projects and custom checks.
 * GetOpenWordFormsFilter is singular in name yet still returns a sequence.
 */
using System.Collections.Generic;

namespace Soltenor.Presentation.UI.Services.Interfaces
{
    public interface IDialogFiltersService
    {
        IEnumerable<string> GetImportGlossaryFilters();

        IEnumerable<string> GetImportWordFormsFilters();

        IEnumerable<string> GetSaveReportFilters();

        IEnumerable<string> GetOpenWordFormsFilter();

        IEnumerable<string> GetExportGlossaryFilters();

        IEnumerable<string> GetUntranslatablesFilters();

        IEnumerable<string> GetProfileFilters();

        IEnumerable<string> GetProjectsFilters();

        IEnumerable<string> GetCustomCheckFilters();
    }
}
