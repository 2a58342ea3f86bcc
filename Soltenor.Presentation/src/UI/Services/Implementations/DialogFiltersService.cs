/*
 * Supplies the filter entries for each kind of file dialog, as localized "description|pattern"
 * strings that DialogService joins with "|". Every method is an iterator, so its sequence is
 * rebuilt on each enumeration. As a result, the glossary import list reads the engine manager's
 * IsInstalled flag when it is enumerated, not when the service is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.Access;
using Main = Soltenor.Presentation.Resources.Main;

namespace Soltenor.Presentation.UI.Services.Implementations
{
    [Export(typeof(IDialogFiltersService))]
    internal class DialogFiltersService : IDialogFiltersService
    {
        private readonly IAccessEngineManager _engineManager;

        [ImportingConstructor]
        public DialogFiltersService(IAccessEngineManager engineManager)
        {
            _engineManager = engineManager;
        }

        public IEnumerable<string> GetImportGlossaryFilters()
        {
            string supportedFilters = Main.AllSuportedTermsImportFileFilter;
            // When IsInstalled is true, the .sdltb filter is offered and *.sdltb stays in the
            // combined first entry; otherwise both are left out.
            if (_engineManager.IsInstalled)
            {
                // TrimEnd removes trailing ";" separators, so the combined pattern list does not
                // end in an empty pattern.
                yield return supportedFilters.TrimEnd(';');
                yield return Main.FileDialogXlsFileFilter;
                yield return Main.FileDialogXlsxFileFilter;
                yield return Main.FileDialogXlsmFileFilter;
                yield return Main.FileDialogTSVImportFileFilter;
                yield return Main.FileDialogCSVImportFileFilter;
                yield return Main.FileDialogTBXFileFilter;
                yield return Main.FileDialogTradosXMLFileFilter;
                yield return Main.FileDialogSDLTBFilter;
            }
            else
            {
                // The .sdltb pattern text is removed before trimming. For example, "A;*.sdltb"
                // becomes "A;" and then "A".
                yield return supportedFilters.Replace("*.sdltb", string.Empty).TrimEnd(';');
                yield return Main.FileDialogXlsFileFilter;
                yield return Main.FileDialogXlsxFileFilter;
                yield return Main.FileDialogXlsmFileFilter;
                yield return Main.FileDialogTSVImportFileFilter;
                yield return Main.FileDialogCSVImportFileFilter;
                yield return Main.FileDialogTBXFileFilter;
                yield return Main.FileDialogTradosXMLFileFilter;
            }
        }

        /// <summary>
        /// The combined "all supported" entry comes first because a file dialog selects its first
        /// filter by default.
        /// </summary>
        public IEnumerable<string> GetImportWordFormsFilters()
        {
            yield return Main.AllSupportedWordFormsImportFilter;
            yield return Main.FileDialogXlsFileFilter;
            yield return Main.FileDialogXlsxFileFilter;
        }

        public IEnumerable<string> GetSaveReportFilters()
        {
            yield return Main.FileDialogXlsFileFilter;
            yield return Main.FileDialogXlsxFileFilter;
        }

        public IEnumerable<string> GetOpenWordFormsFilter()
        {
            // With a format name of "Name", this yields "Name (*.vforms)|*.vforms": the
            // description, then the pattern the dialog applies.
            yield return
                string.Format(
                    "{0} (*.{1})|*.{1}",
                    Main.WordFormsFormatName,
                    "vforms");
            yield return
                string.Format(
                    "{0} (*.{1})|*.{1}",
                    Main.SharedFormsFormatName,
                    "svforms");
        }

        public IEnumerable<string> GetExportGlossaryFilters()
        {
            yield return Main.FileDialogXlsFileFilter;
            yield return Main.FileDialogXlsxFileFilter;
        }

        /// <summary>
        /// One list serves both the text export dialog and the text import dialog.
        /// </summary>
        public IEnumerable<string> GetUntranslatablesFilters()
        {
            yield return Main.FileDialogTextFileFilter;
        }

        public IEnumerable<string> GetProfileFilters()
        {
            yield return Main.FileDialogProfileFilter;
        }

        public IEnumerable<string> GetProjectsFilters()
        {
            yield return Main.FileDialogProjectFilter;
        }

        /// <summary>
        /// The import dialog offers all five formats. The export dialog in DialogService uses only
        /// the custom checks filter from this list.
        /// </summary>
        public IEnumerable<string> GetCustomCheckFilters()
        {
            yield return Main.FileDialogCustomChecksFileFilter;
            yield return Main.FileDialogVeritikaCustomChecksFilter;
            yield return Main.FileDialogSdlxChecklistFileFilter;
            yield return Main.FileDialogXbenchChecklistFileFilter;
            yield return Main.FileDialogSdlQaSettingsChecklistFileFilter;
        }
    }
}
