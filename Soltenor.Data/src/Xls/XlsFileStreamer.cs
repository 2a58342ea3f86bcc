namespace Soltenor.Data.Formats.Xls
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using CommonServiceLocator;
	using Soltenor.Core.Data.Files.BlFiles.Implementations;
	using Soltenor.Core.Data.Files.BlFiles.Interfaces;
	using Soltenor.Core.Data.Files.Streamers.Interfaces;
	using Soltenor.Core.Domain.XlsFiles.Interfaces;
	using Soltenor.Core.Segments;
	using Soltenor.Core.Segments.Tu;
	using Soltenor.Data.Formats.Txt;
	using Soltenor.Utilities.Languages;

	/// <summary>
	/// Bilingual Excel as the cloud download writes it: one row per string from the first row, no
	/// header: source, target, key, context in columns A to D. The file names no languages.
	/// </summary>
	public class XlsFileStreamer : IBlFileStreamer
	{
		private const int Columns = 4;

		public IBlFile LoadBlFile(Stream fileStream, string fileName)
		{
			var languageService = ServiceLocator.Current.GetInstance<ILanguageService>();
			var rows = ServiceLocator.Current.GetInstance<IXlsRowReader>().ReadRows(fileName, Columns);
			return new BlFile(fileName, rows.Select(r => (ITranslationUnit)new TransifexTranslationUnit(
				new Segment(Elements(Cell(r, 0)), false, languageService),
				new Segment(Elements(Cell(r, 1)), true, languageService),
				Cell(r, 2), Cell(r, 3))).ToList(), LanguagePair.Unresolved);
		}

		private static string Cell(string[] row, int column) => column < row.Length ? row[column] : string.Empty;

		private static List<SegmentElement> Elements(string text) =>
			text.Length == 0 ? new List<SegmentElement>() : new List<SegmentElement> { new TextSegmentElement(text) };

		/// <summary>
		/// Units pair with the non-blank rows in order, as they were read; a changed target is written
		/// to column B of its row, other cells stay as they are.
		/// </summary>
		public void SaveBlFile(Stream originFileStream, IBlFile loadedFile, Stream modifedFileStream)
		{
			var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls");
			try
			{
				using (var copy = File.Create(temp))
					originFileStream.CopyTo(copy);
				var xls = ServiceLocator.Current.GetInstance<IXlsFileManager>().Create(temp);
				var sheetRows = new List<int>();
				ServiceLocator.Current.GetInstance<IXlsRowReader>().ReadRows(temp, Columns, sheetRows);
				var units = loadedFile.TranslationUnits;
				for (var row = 0; row < units.Count; row++)
					if (units[row].Target.HasChanges)
						xls.WriteCellValue(sheetRows[row] - 1, 1, TxtFileStreamer.GetText(units[row].Target));
				xls.Save(temp);
				using (var saved = File.OpenRead(temp))
					saved.CopyTo(modifedFileStream);
			}
			finally
			{
				File.Delete(temp);
			}
		}
	}
}
