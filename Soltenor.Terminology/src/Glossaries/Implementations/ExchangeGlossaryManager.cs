/*
 * Front end for glossary import and export. An import picks a per-file manager from the factory,
 * parses the file on a background task, resolves column mappings on the calling thread, then
 * builds terms on a background task and merges them with the existing terms. Export hands the
 * terms to IExportGlossaryManager. The supported file extensions come from the import dialog
 * filter strings and are loaded once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Terminology.Glossaries.Intefaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Glossaries;
using Soltenor.Utilities.Logs;


namespace Soltenor.Terminology.Glossaries.Implementations
{
	[Export(typeof(IExchangeGlossaryManager))]
	internal class ExchangeGlossaryManager : IExchangeGlossaryManager
	{
		private const char VerticalBar = '|';
		private const char Semicolon = ';';
		private const string Asterisk = "*";
		private readonly IImportGlossaryFactory _factory;
		private readonly IDialogFiltersService _dialogFiltersService;
		private readonly IExportGlossaryManager _exportGlossaryManager;
		/// <summary>
		/// Lazy, so the filter strings are read on the first IsFileSupported call and the list is
		/// then reused.
		/// </summary>
		private readonly Lazy<List<string>> _supportedExtensions;

		[ImportingConstructor]
		public ExchangeGlossaryManager(IImportGlossaryFactory factory, IDialogFiltersService dialogFiltersService, IExportGlossaryManager exportGlossaryManager)
		{
			_factory = factory;
			_dialogFiltersService = dialogFiltersService;
			_exportGlossaryManager = exportGlossaryManager;
			_supportedExtensions = new Lazy<List<string>>(LoadSupportedExtensions);
		}

		public async Task<List<Term>> ImportAsync(string filepath, ImportGlossaryCriteria criteria, IReadOnlyCollection<Term> existingTerms)
		{
			var manager = _factory.GetManager(filepath);
			var parsed = await Task.Run(() => manager.Parse());
			// ImportAsync returns null for an empty parse, for no mappings or for no created
			// terms, and callers must treat null as nothing imported.
			if (parsed.IsEmpty)
			{
				return null;
			}

			// This runs outside Task.Run because ResolveColumns can show a dialog.
			var mappings = manager.ResolveColumns(parsed, criteria);
			if (mappings == null || mappings.Count == 0)
			{
				return null;
			}

			var existing = existingTerms ?? new Term[0];

			return await Task.Run(() =>
			{
				var importTerms = manager.CreateTerms(parsed, mappings, criteria);
				// Imported terms come first in the sequence, so for a matching key the imported
				// Term object is kept and the existing term's translations are unioned into it.
				return importTerms.Count == 0 ? null : Merge(importTerms.Concat(existing)).ToList();
			});
		}

		public void Export(IEnumerable<Term> terms, string filepath)
		{
			_exportGlossaryManager.ExportGlossary(terms.ToList(), filepath);
		}

		/// <summary>
		/// Invalid terms are dropped. The first term seen for a key is kept and changed in place:
		/// its lists are replaced by unions. For example, "cat" with [gato] followed by "cat" with
		/// [felino, gato] gives [gato, felino].
		/// </summary>
		public IEnumerable<Term> Merge(IEnumerable<Term> terms)
		{
			var combinedWordsDictionary = new Dictionary<string, Term>();
			foreach (var addedTerm in terms.Where(x => !x.IsInvalid))
			{
				Term mergedTerm;
				// The key joins the source term and reference glossary with no separator, then the
				// two language ids.
				var key = $"{addedTerm.SourceTerm}{addedTerm.ReferenceGlossary}_{addedTerm.SourceLanguageId}_{addedTerm.TargetLanguageId}";
				if (combinedWordsDictionary.TryGetValue(key, out mergedTerm))
				{
					mergedTerm.CorrectTranslations = mergedTerm.CorrectTranslations.Union(addedTerm.CorrectTranslations).Distinct().ToList();
					mergedTerm.ForbiddenTranslations = mergedTerm.ForbiddenTranslations.Union(addedTerm.ForbiddenTranslations).Distinct().ToList();
				}
				else
				{
					combinedWordsDictionary.Add(key, addedTerm);
				}
			}

			return combinedWordsDictionary.Values;
		}

        public Boolean IsFileSupported(string filePath)
        {
            return _supportedExtensions.Value.Any(x => filePath.EndsWith(x, StringComparison.InvariantCultureIgnoreCase));
        }
        private List<string> LoadSupportedExtensions()
        {
            // Takes the second '|'-separated part of each filter, splits it on ';', drops empty
            // entries and strips '*'. For example, "Excel|*.xlsx;*.xls" gives ".xlsx" and ".xls".
            var extensions = _dialogFiltersService
                .GetImportGlossaryFilters()
                .Select(gf => new {gf, extension = gf.Split(VerticalBar)[1]})
                .Select(e => e.extension.Split(Semicolon).Where(f => !string.IsNullOrEmpty(f)).Select(i => i.Replace(Asterisk, string.Empty)))
                .ToList();

            var list = new List<string>();
            foreach (var extension in extensions)
            {
                list.AddRange(extension);
            }

            return list.Distinct().ToList();
        }
    }
}
