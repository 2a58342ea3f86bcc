/*
 * Reads a tabular file through a parser chosen for its path and turns each row into a WordForm.
 * The cells are, in order: case flag, English language name, base word, correct forms and optional
 * incorrect forms. Rows whose language cannot be resolved are dropped. A row that repeats a word
 * already seen, with the same base word, language and case flag, is merged into the earlier entry
 * instead of adding a second one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Infrastructure.Parsers.Interfaces;
using Soltenor.Terminology.WordForms.Models;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.WordForms.Services.Implementations
{
    [Export(typeof(IImportWordFormsService))]
    public class ImportWordFormsService : IImportWordFormsService
    {
        private readonly IParserFactory _parserFactory;
        private readonly ILanguageService _languageService;
        [ImportingConstructor]
        public ImportWordFormsService(IParserFactory parserFactory, ILanguageService languageService)
        {
            _parserFactory = parserFactory;
            _languageService = languageService;
        }

        public List<WordForm> Import(string filePath)
        {
            // The first row is skipped as a header, and rows with fewer than four cells are
            // dropped because column 3 is required; column 4 is read only when present.
            var lines = _parserFactory.GetParser(filePath).Parse().ToList().Skip(1).ToList().Where(l => l.Length >= 4).ToList();
            var forms = new List<WordForm>();
            foreach (var segment in lines)
            {
                var language = _languageService.GetByEnglishName(segment[1], true);
                if (language.Id != Language.Unresolved.Id)
                {
                    // Column 0 counts as case-sensitive only when it equals the grid resource text
                    // exactly; any other value means case-insensitive.
                    var isCaseSensetive = segment[0] == Presentation.Resources.Grids.CaseSensitiveCell;
                    var lcid = language.Id;
                    var baseWord = segment[2];
                    var wordModel = new WordModel
                    {
                        BaseWord = baseWord,
                        Lcid = lcid,
                        IsCaseSensitive = isCaseSensetive
                    };
                    // A cell is split on commas and line breaks, and empty pieces are removed
                    // before trimming, so "run, ran" followed by a line break and "running" yields
                    // run, ran and running.
                    var correctForms = CreateForms(segment[3].Split(new[] { '\n', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList(), wordModel.Id, true);
                    var incorrectForms = CreateForms(segment.Length > 4 ? segment[4].Split(new[] { '\n', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList() : new List<string>(), wordModel.Id, false);
                    // A match needs identical base word text, language code and case flag.
                    var existing = forms.FirstOrDefault(x => x.WordModel.BaseWord == baseWord && x.WordModel.Lcid == lcid && x.WordModel.IsCaseSensitive == isCaseSensetive);
                    if (existing == null)
                    {
                        forms.Add(new WordForm(wordModel, correctForms.Union(incorrectForms).ToList()));
                    }
                    else
                    {
                        foreach (var correct in correctForms)
                        {
                            if (existing.CorrectFormModels.All(x => x.Form != correct.Form))
                            {
                                // New models are bound to the existing word's Id, because this
                                // row's own forms point at the WordModel built for this row, which
                                // is discarded.
                                var form = new WordFormModel(existing.WordModel.Id) { IsCorrect = true, Form = correct.Form };
                                existing.CorrectFormModels.Add(form);
                            }
                        }
                        foreach (var incorrect in incorrectForms)
                        {
                            if (existing.IncorrectFormModels.All(x => x.Form != incorrect.Form))
                            {
                                var form = new WordFormModel(existing.WordModel.Id) { IsCorrect = false, Form = incorrect.Form };
                                existing.IncorrectFormModels.Add(form);
                            }
                        }
                        // Rebuilding the entry moves it to the end of the list and refreshes both
                        // of its string lists from the merged collections.
                        forms.Remove(existing);
                        forms.Add(new WordForm(existing.WordModel, existing.CorrectFormModels.Union(existing.IncorrectFormModels).ToList()));
                    }
                }
            }
            return forms;
        }

        /// <summary>
        /// Each string becomes a new unsaved WordFormModel tied to wordId, with the given
        /// correctness flag.
        /// </summary>
        private static List<WordFormModel> CreateForms(List<string> forms, Guid wordId, bool isCorrect)
        {
            return forms.Select(f => new WordFormModel(wordId) { Form = f, IsCorrect = isCorrect }).ToList();
        }
    }
}
