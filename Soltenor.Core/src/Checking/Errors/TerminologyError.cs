/*
 * Represents a terminology finding for one glossary term and marks it forbidden when its kind
 * equals ForbiddenTranslationFound. It exposes the glossary file name, the full reference path and
 * the term notes, with empty notes turned into null. It adds the source term to its stored state.
 * Equality further requires matching suggestions and source terms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Checking.Errors
{
    public class TerminologyError : CheckError
    {
        public bool IsForbidden { get; private set; }

        public Term Term { get; set; }
        public string SourceTerm => Term.SourceTerm;
        public WordFormSuggestion Suggestion { get; set; }
        public string Glossary { get; private set; }
        public string GlossaryPath
        {
            get { return Term.ReferenceGlossary ?? string.Empty; }
        }

        public string Notes { get; private set; }

        public TerminologyError(CheckErrorKind kind, ITranslationUnit tu, List<SegmentRange> sourceHighlights, List<SegmentRange> targetHighlights, Term term, WordFormSuggestion suggestion) : base(kind, tu, sourceHighlights, targetHighlights)
        {
            IsForbidden = kind.Equals(ErrorKind.Terminology.ForbiddenTranslationFound);
            Term = term;
            Suggestion = suggestion;
            // Path.GetFileName keeps only the last path part, e.g. a reference of
            // glossaries/legal.tbx gives legal.tbx; a null or empty reference gives an empty
            // string.
            Glossary = string.IsNullOrEmpty(Term.ReferenceGlossary) ? string.Empty : Path.GetFileName(Term.ReferenceGlossary);
            Notes = !String.IsNullOrEmpty(term.Notes) ? term.Notes : null;
        }

        protected override ErrorState CreateState()
        {
            var state = base.CreateState();
            state.Word = Term?.SourceTerm;
            return state;
        }

        public override bool Equals(Object obj)
        {
            var error = obj as TerminologyError;
            if (error == null)
            {
                return false;
            }

            // Suggestion and SourceTerm are compared before the base check of kind, exact type and
            // view model. Source terms use invariant-culture comparison.
            return Suggestion.Equals(error.Suggestion) && SourceTerm.Equals(error.SourceTerm, StringComparison.InvariantCulture) && base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash stays the base one, so errors that differ only by term or suggestion share
            // a hash and are still told apart by Equals.
            return base.GetHashCode();
        }
    }
}
