/*
 * Writes a list of terms to a single-sheet Excel workbook through FlexCel. Row 1 holds headers:
 * the source language name in column 1, then two columns per distinct target language, one for
 * correct and one for forbidden translations. Each distinct source term gets its own row from row
 * 2 on, with its translations joined by newlines in cells that use a wrap-text format. The source
 * language comes from the first term only, and the output format follows the file extension.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using File = Pri.LongPath.File;
using Soltenor.Terminology.Glossaries;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.Glossaries
{
	[Export(typeof(IExportGlossaryManager))]
	internal class ExportGlossaryManager : IExportGlossaryManager
	{
		private const int ColumnWidth = 9000;
		private readonly ILanguageService _languageService;

		[ImportingConstructor]
		public ExportGlossaryManager(ILanguageService languageService)
		{
			_languageService = languageService;
		}

		public void ExportGlossary(List<Term> terms, string filepath)
		{
			// An empty list returns at once, so no file is created or overwritten.
			if (!terms.Any()) return;

			var sourceLanguage = _languageService.Get(terms.FirstOrDefault().SourceLanguageId, true);
			var targetLanguages = terms.Select(t => t.TargetLanguageId).Distinct().Select(l => _languageService.Get(l, true)).ToList();
			// Column 1 holds source terms, so target languages start at column 2: the first
			// language gets columns 2 and 3, the second gets 4 and 5, and so on.
			var targetLanguagesIndex = targetLanguages.ToDictionary(l => l.Id, l => targetLanguages.IndexOf(l) * 2 + 2);
			var excelFile = CreateExcelFile();
			var wrapFormatId = GetWrapFormatId(excelFile);

			WriteCell(excelFile, 1, 1, sourceLanguage.EnglishName, wrapFormatId);
			var rowIndex = 2;
			// Terms that share a source term share a row; two terms with the same source term and
			// target language write the same cells, and the later one wins.
			foreach (var termGroup in terms.GroupBy(t => t.SourceTerm))
			{
				WriteCell(excelFile, rowIndex, 1, termGroup.Key, wrapFormatId);
				foreach (var term in termGroup)
				{
					var languageIndex = targetLanguagesIndex[term.TargetLanguageId];
					var targetLanguage = targetLanguages.First(l => l.Id == term.TargetLanguageId);
					// The header cells are rewritten for every term of that language, always with
					// the same text.
					WriteCell(excelFile, 1, languageIndex, targetLanguage.EnglishName, wrapFormatId);
					WriteCell(excelFile, 1, languageIndex + 1, $"{targetLanguage.EnglishName} (Forbidden)", wrapFormatId);
					WriteCell(excelFile, rowIndex, languageIndex, term.CorrectTranslations.ToDelimitedString("\n"), wrapFormatId);
					WriteCell(excelFile, rowIndex, languageIndex + 1, term.ForbiddenTranslations.ToDelimitedString("\n"), wrapFormatId);
				}
				rowIndex++;
			}

			for (var col = 1; col <= targetLanguagesIndex.Values.Max(); col++)
			{
				excelFile.SetColWidth(col, ColumnWidth);
			}

			using (var stream = File.Open(filepath, FileMode.Create))
			{
				// Only a case-insensitive ".xlsx" ending gives Xlsx; any other path is saved as
				// Xls.
				var fileFormat = filepath.EndsWith(".xlsx",
					System.StringComparison.InvariantCultureIgnoreCase)
					? TFileFormats.Xlsx
					: TFileFormats.Xls;
				excelFile.Save(stream, fileFormat);
			}
		}

		private static XlsFile CreateExcelFile()
		{
			var file = new XlsFile(true);
			file.NewFile(1);
			file.ActiveSheet = 1;
			return file;
		}

		private static int GetWrapFormatId(XlsFile file)
		{
			// Copies the format of cell (1,1) on the fresh sheet, turns on wrapping and registers
			// it as a new format, so newline-joined translations show on separate lines.
			var headerFormat = file.GetCellVisibleFormatDef(1, 1);
			headerFormat.WrapText = true;
			return file.AddFormat(headerFormat);
		}

		private static void WriteCell(XlsFile file, int row, int column, string value, int formatId)
		{
			file.SetCellFromString(row, column, value, formatId);
		}
	}
}
