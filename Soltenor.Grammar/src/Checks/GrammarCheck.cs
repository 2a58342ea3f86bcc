/*
 * Runs the grammar checker over translation units and turns its findings into CheckError objects.
 * CheckUnits walks the units, skips empty targets, and hands each of the others to RecheckUnit,
 * then checks for cancellation and reports progress. RecheckUnit checks the tag-free target text,
 * merges suggestions that cover the same range into one error, and builds each error through a
 * converter made for the target language.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.ErrorConverters.Factories;
using Soltenor.Core.Segments;
using Soltenor.Core.Tasks;
using Soltenor.Grammar.Checks.Checkers;
using Soltenor.Grammar.Domain;

namespace Soltenor.Grammar.Checks
{
    public class GrammarCheck : ICheck
    {
        private readonly IErrorConvertersFactory _errorErrorConvertersFactory;
        private readonly IGrammarChecker _checker;
        private readonly GrammarOptions _options;

        public GrammarCheck(IGrammarChecker checker, GrammarOptions options, IErrorConvertersFactory errorErrorConvertersFactory)
        {
            _checker = checker;
            _options = options;
            _errorErrorConvertersFactory = errorErrorConvertersFactory;
        }

        /// <summary>
        /// Cancellation is checked after each unit, skipped ones included; a cancel throws
        /// OperationCanceledException once the current unit finishes, and the errors gathered so
        /// far are not returned.
        /// </summary>
        public IEnumerable<CheckError> CheckUnits(List<ITranslationUnit> units, TaskCriteria criteria)
        {
            var errors = new List<CheckError>();
            foreach (var unit in units) 
            {
                if (!unit.Target.IsEmpty)
                {
                    errors.AddRange(RecheckUnit(unit));
                }

                criteria.CancellationTokenSource.Token.ThrowIfCancellationRequested();
                criteria.Progress.Report();
            }

            return errors;
        }

        public IEnumerable<CheckError> RecheckUnit(ITranslationUnit unit)
        {
            // Offsets from the checker index into this tag-free text, which is why the ranges and
            // substrings below use the same OmitTags view.
            var result = _checker.Check(unit.Target.Views.OmitTags.Text, _options);
            if (!result.IsCorrect)
            {
                var converterOptions = new ConverterOptions() { TargetLanguage = _options.Language };
                var converter = _errorErrorConvertersFactory.CreateConverter(converterOptions);

                var errors = new List<CheckError>();
                // A reply marked incorrect but with no suggestions yields one placeholder error
                // whose range starts at offset 0.
                if (!result.Suggestions.Any())
                {
                    errors.Add(CheckErrorFactory.CreateGrammar(unit, new List<SegmentRange>(), new List<SegmentRange> { unit.Target.Views.OmitTags.GetRange(0) }, "-- Undefined --", "-- The segment contains an error, but the check engine couldn't determine the error range", new List<string>(), converter));
                }

                // Consumes result.Suggestions: each pass takes the first item, removes every other
                // item with the same ErrorStart and ErrorEnd, and emits one error with all of
                // their replacements. Example: (2,5,"a"), (8,9,"b"), (2,5,"c") give an error for 2
                // to 5 with "c" then "a", and one for 8 to 9 with "b".
                while (result.Suggestions.Any())
                {
                    var item = result.Suggestions.First();
                    result.Suggestions.Remove(item);

                    // Only the first item's description is used for the whole group.
                    var description = item.Description;

                    // get all corresponding suggesstions
                    var grammSuggestions = result.Suggestions.Where(s => s.ErrorStart == item.ErrorStart && s.ErrorEnd == item.ErrorEnd).ToList();
                    foreach (var s in grammSuggestions) 
                    {
                        result.Suggestions.Remove(s);
                    }
                    grammSuggestions.Add(item);

                    var suggestions = grammSuggestions.Select(s => s.Suggestion).ToList();
                    var replacements = new List<SegmentRange>();
                    // ErrorEnd is inclusive, so the length is end minus start plus one; a start of
                    // 2 and end of 5 covers 4 characters.
                    var range = new List<SegmentRange> { unit.Target.Views.OmitTags.GetRange(item.ErrorStart, item.ErrorEnd - item.ErrorStart + 1) };
                    var originalText = unit.Target.Views.OmitTags.Text.Substring(item.ErrorStart, (item.ErrorEnd - item.ErrorStart + 1));
                    errors.Add(CheckErrorFactory.CreateGrammar(unit, replacements, range, originalText, description, suggestions, converter));
                }
                return errors;
            }
            else
            {
                return new List<CheckError>();
            }
        }
    }
}
