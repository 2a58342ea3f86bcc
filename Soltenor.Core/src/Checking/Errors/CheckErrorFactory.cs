/*
 * Creates the concrete check errors and runs ApplyState on each before returning it, so a new
 * error already carries any ignore flag and comment stored for it. Overloads without highlights or
 * without a suggestion forward null highlight lists or WordFormSuggestion.NoSuggestion.
 * Consistency errors are linked back from each participating view model. Grammar errors pass
 * through an IErrorConverter before state is applied.
 */
using System;
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.ErrorConverters.Converters;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Fixers;

namespace Soltenor.Core.Checking.Errors
{
    public static class CheckErrorFactory
    {
        public static CommonError CreateCommon(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights)
        {
            var error = new CommonError(kind, tu, sourceHighlights, targetHighlights);
            error.ApplyState();
            return error;
        }

        public static CommonError CreateCommon(CheckErrorKind kind, ITranslationUnit tu)
        {
            return CreateCommon(kind, tu, null, null);
        }
        
        public static SpellingError CreateSpelling(ITranslationUnit tu, List<SegmentRange> targetHighlights, string word, Func<List<string>> suggestions)
        {
            var error = new SpellingError(tu, targetHighlights, word, suggestions);
            error.ApplyState();
            return error;
        }

        /// <summary>
        /// Each view model's Error is set before ApplyState, so the back-references already exist
        /// when state is loaded; an empty list gives an error with no links.
        /// </summary>
        public static ConsistencyError CreateConsistency(CheckErrorKind kind, List<ConsistencyTuViewModel> inconsistency, IConsistencyFixer fixer)
        {
            var error = new ConsistencyError(kind, inconsistency, fixer);
            foreach (var consistencyTu in inconsistency)
            {
                consistencyTu.Error = error;
            }
            error.ApplyState();
            return error;
        }

        public static GrammarError CreateGrammar(ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights,
            string wrongWord, string description, List<string> suggestions, IErrorConverter converter)
        {
            // ApplyState runs on the converter's result, so the state key comes from the converted
            // error rather than from the one built here.
            var error = converter.Convert(new GrammarError(tu, sourceHighlights, targetHighlights, wrongWord, description, suggestions));
            error.ApplyState();
            return error;
        }

        public static TerminologyError CreateTerminology(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights, Term term, WordFormSuggestion suggestion)
        {
            var error = new TerminologyError(kind, tu, sourceHighlights, targetHighlights, term, suggestion);
            error.ApplyState();
            return error;
        }

        public static TerminologyError CreateTerminology(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights, Term term)
        {
            // NoSuggestion has null Term and Value, which WordFormSuggestion.Equals treats as
            // equal to any other all-null suggestion.
            return CreateTerminology(kind, tu, sourceHighlights, targetHighlights, term, WordFormSuggestion.NoSuggestion);
        }

        public static CustomError CreateCustom(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights)
        {
            var error = new CustomError(kind, tu, sourceHighlights, targetHighlights);
            error.ApplyState();
            return error;
        }

        /// <summary>
        /// The fixer is stored as given; whether the error may be fixed is set in the FixableError
        /// constructor from the protection service.
        /// </summary>
        public static FixableError CreateFixable(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights, IFixer fixer)
        {
            var error = new FixableError(kind, tu, sourceHighlights, targetHighlights, fixer);
            error.ApplyState();
            return error;
        }
    }
}
