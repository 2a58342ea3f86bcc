/*
 * Turns a glossary file into Term objects in three steps that must run in order. Parse reads every
 * line and builds a column preview. ResolveColumns maps header columns to source and target
 * languages, either automatically or through a dialog, and stores the resolved headers on the
 * ParsedGlossary. CreateTerms then uses those mappings to build terms line by line. The criteria
 * object is shared state: ResolveColumns sets IgnoreTheFirstRow and CreateTerms reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Terminology.Glossaries.Intefaces;
using Soltenor.Terminology.Views.Settings;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Domain.Glossaries;
using Soltenor.Terminology.UIInfrastructure.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Languages;
using Soltenor.Terminology.Resources;

namespace Soltenor.Terminology.Glossaries.Implementations
{
	internal class ImportGlossaryManager : IImportGlossaryManager
	{
		/// <summary>
		/// The maximum number of non-empty sample values kept per column in the preview.
		/// </summary>
		private const int PreviewItemsCount = 10;
		private readonly IWindowService _windowService;
		private readonly IParser _parser;
		private readonly ILanguageService _languageService;
		private readonly IOptionsSettings _optionsSettings;

		public ImportGlossaryManager(IWindowService windowService, IParser parser, ILanguageService languageService, IOptionsSettings optionsSettings)
		{
			_windowService = windowService;
			_parser = parser;
			_languageService = languageService;
			_optionsSettings = optionsSettings;
		}

		public ParsedGlossary Parse()
		{
			try
			{
				// ToList forces the whole parse to run inside the try. An IOException is rethrown
				// with the locked-file message and any other exception with the invalid-glossary
				// message, with the original kept as the inner exception.
				var importLines = _parser.Parse().ToList();

				return new ParsedGlossary
				{
					ImportPath = _parser.ImportPath,
					IsAutoMappingEnabled = _parser.IsAutoMappingEnabled,
					IsFirstLineFiction = _parser.IsFirstLineFiction,
					Lines = importLines,
					Preview = BuildPreview(importLines)
				};
			}
			catch (System.IO.IOException e)
			{
				throw new Exception(Messages.GlossaryFileIsLocked, e);
			}
			catch (Exception e)
			{
				throw new Exception(Messages.InvalidGlossaryException, e);
			}
		}

		public List<GlossaryColumnsMappingModel> ResolveColumns(ParsedGlossary parsed, ImportGlossaryCriteria criteria)
		{
			if (parsed.IsEmpty) return new List<GlossaryColumnsMappingModel>();

			// Header cells that resolve to a language are replaced by its English name, and others
			// are kept as they are. Storing them on parsed lets the dialog and CreateTerms match
			// on the same names.
			parsed.Headers = ResolveHeadersLanguages(parsed.Lines[0]);
			var languages = parsed.Headers;
			// Automatic mapping needs the default (universal) mode, at least one target column, and a first header
			// that resolves to a language. Otherwise the dialog opens with no preset mappings.
			if (parsed.IsAutoMappingEnabled && criteria.Mode == ImportGlossaryMode.Universal && languages.Count >= 2)
			{
				// Column 0 becomes the source, and each later column that resolves becomes a
				// target with only a correct-translation column set. An unresolved later column
				// sets mappingsResolved and sends the user to the dialog. For example, "English,
				// German, Notes" opens the dialog preset with English to German.
				var sourceLanguage = _languageService.GetByEnglishName(languages[0], true);
				if (!sourceLanguage.Equals(Language.Unresolved))
				{
					var mappings = new List<GlossaryColumnsMappingModel>(languages.Count - 1);
					var mappingsResolved = false;
					for (var i = 1; i < languages.Count; i++)
					{
						var targetLanguage = _languageService.GetByEnglishName(languages[i], true);
						if (targetLanguage.Equals(Language.Unresolved))
						{
							mappingsResolved = true;
							continue;
						}

						mappings.Add(new GlossaryColumnsMappingModel
						{
							TermColumnHeader = languages[0],
							CorrectColumnHeader = languages[i],
							SourceLanguage = new Presentation.Languages.ViewModels.LanguageViewModel(sourceLanguage, LangKind.Source),
							TargetLanguage = new Presentation.Languages.ViewModels.LanguageViewModel(targetLanguage, LangKind.Target)
						});
					}

					if (mappingsResolved || _optionsSettings.AlwaysShowMappingDialog)
					{
						return ResolveColumnsFromDialog(parsed, criteria, mappings.Any() ? mappings : null);
					}

					// Mappings made automatically always skip the header row.
					criteria.IgnoreTheFirstRow = true;
					return mappings;
				}
			}

			return ResolveColumnsFromDialog(parsed, criteria, null);
		}

		public List<Term> CreateTerms(ParsedGlossary parsed, List<GlossaryColumnsMappingModel> mappings, ImportGlossaryCriteria criteria)
		{
			var result = new List<Term>();
			if (parsed.IsEmpty || mappings == null || mappings.Count == 0)
			{
				return result;
			}

			// If ResolveColumns was not called, this falls back to the raw first line. Mapping
			// headers not found give index -1, and those cells read as empty.
			var headers = parsed.Headers ?? parsed.Lines[0].ToList();
			var mappedColumns = mappings.Select(map => new MappedColumns
			{
				SourceLanguageId = map.SourceLanguage.Language.Id,
				TargetLanguageId = map.TargetLanguage.Language.Id,
				TermIndex = IndexOf(headers, map.TermColumnHeader),
				CorrectIndex = IndexOf(headers, map.CorrectColumnHeader),
				ForbiddenIndex = IndexOf(headers, map.ForbiddenColumnHeader),
				NotesIndex = IndexOf(headers, map.NotesColumnHeader)
			}).ToList();

			IEnumerable<string[]> lines = parsed.Lines;
			// The first line is skipped if the parser marks it as fiction or the criteria say to
			// ignore it.
			if (parsed.IsFirstLineFiction || criteria.IgnoreTheFirstRow)
			{
				lines = lines.Skip(1);
			}

			var newLines = new[] { Environment.NewLine };
			foreach (var line in lines)
			{
				foreach (var mapped in mappedColumns)
				{
					// Each newline-separated piece of the term cell becomes its own Term, and all
					// pieces share the row's translations and notes. An empty term cell yields no
					// Term.
					foreach (var rawTerm in Cell(line, mapped.TermIndex).Split(newLines, System.StringSplitOptions.RemoveEmptyEntries))
					{
						var normalized = rawTerm.NormalizedSpaces().Trim();
						result.Add(new Term
						{
							SourceLanguageId = mapped.SourceLanguageId,
							TargetLanguageId = mapped.TargetLanguageId,
							SourceTerm = normalized,
							CorrectTranslations = CreateTranslations(Cell(line, mapped.CorrectIndex)),
							ForbiddenTranslations = CreateTranslations(Cell(line, mapped.ForbiddenIndex)),
							Notes = Cell(line, mapped.NotesIndex),
							ReferenceGlossary = parsed.ImportPath
						});
					}
				}
			}

			return result;
		}

		private List<GlossaryColumnsMappingModel> ResolveColumnsFromDialog(ParsedGlossary parsed, ImportGlossaryCriteria criteria, List<GlossaryColumnsMappingModel> initialMappings)
		{
			var selectWindow = _windowService.GetSelectGlossaryColumnsWindow(parsed.Headers, parsed.Preview, criteria.Mode, initialMappings);
			try
			{

				// The tuple assigns the dialog's IgnoreFirstRow to criteria and then returns
				// ColumnMappings. A cancel or null result gives an empty list.
				return selectWindow.ShowDialog().GetValueOrDefault()
					? (criteria.IgnoreTheFirstRow = selectWindow.IgnoreFirstRow, selectWindow.ColumnMappings).Item2
					: new List<GlossaryColumnsMappingModel>();
			}
			catch (System.Exception e)
			{
					// Errors are logged and give an empty list, so ImportAsync ends with null
					// instead of throwing.
					CrashFileLogger.Log(e, "ImportGlossaryManager.ResolveColumnsFromDialog.ShowDialog");
					return new List<GlossaryColumnsMappingModel>();
			}
		}

		/// <summary>
		/// Lookup order is the English name, then a culture code with underscores changed to
		/// hyphens ("de_DE" becomes "de-DE"), then a three-letter code.
		/// </summary>
		private List<string> ResolveHeadersLanguages(IEnumerable<string> languages)
		{
			var result = new List<string>();
			foreach (var lang in languages)
			{
				var language = _languageService.GetByEnglishName(lang, true);
				if (language.Equals(Language.Unresolved))
				{
					language = _languageService.Get(lang.Replace("_", "-"), true);
				}

				if (language.Equals(Language.Unresolved))
				{
					language = _languageService.GetByThreeLeterCode(lang);
				}

				var newLang = language.Equals(Language.Unresolved) ? lang : language.EnglishName;
				result.Add(newLang);
			}

			return result;
		}

		private static List<List<string>> BuildPreview(List<string[]> lines)
		{
			var max = lines.Count == 0 ? 0 : lines.Max(line => line.Length);
			var preview = new List<List<string>>(max);
			for (var i = 0; i < max; i++)
			{
				preview.Add(new List<string>(PreviewItemsCount));
			}

			var columnsReady = 0;
			for (var l = 1; l < lines.Count && columnsReady < max; l++)
			{
				var line = lines[l];
				for (var i = 0; i < line.Length; i++)
				{
					var firstLines = preview[i];
					if (firstLines.Count < PreviewItemsCount && !string.IsNullOrEmpty(line[i]))
					{
						firstLines.Add(line[i]);
						if (firstLines.Count == PreviewItemsCount)
						{
							columnsReady++;
						}
					}
				}
			}

			return preview;
		}

		private static int IndexOf(List<string> headers, string header)
		{
			// A null or empty header means the column is not mapped, shown as -1.
			return string.IsNullOrEmpty(header) ? -1 : headers.IndexOf(header);
		}

		private static string Cell(string[] line, int index)
		{
			// An out-of-range index, including -1, gives an empty string, so short rows do not
			// throw.
			if (index < 0 || index >= line.Length)
			{
				return string.Empty;
			}

			return line[index];
		}

		private static List<string> CreateTranslations(string rawTranslations)
		{
			if (string.IsNullOrEmpty(rawTranslations))
			{
				return new List<string>(0);
			}

			// The text is split on CR or LF with empty entries removed, so "a\r\nb" gives [a, b].
			// Entries are not trimmed.
			return rawTranslations.Split(new[] { "\r", "\n" }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		/// <summary>
		/// Holds the column indexes for one mapping, resolved once before the loop over lines.
		/// </summary>
		private sealed class MappedColumns
		{
			public int SourceLanguageId;
			public int TargetLanguageId;
			public int TermIndex;
			public int CorrectIndex;
			public int ForbiddenIndex;
			public int NotesIndex;
		}
	}
}
