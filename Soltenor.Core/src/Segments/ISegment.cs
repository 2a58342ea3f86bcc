/*
 * One side of a translation unit's text, held as a list of segment elements; ITranslationUnit
 * exposes two of these as Source and Target. It reports emptiness, editability, unsaved changes, a
 * modified date and a content version, and can update, save or roll back its elements.
 * GetAllElements and GetOriginalElements return the current and the original element lists
 * separately.
 */
using System;
using System.Collections.Generic;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments
{
    public interface ISegment
    {
        bool IsEmpty { get; }
        bool IsEditable { get; set; }
        bool HasChanges { get; }
        DateTime? ModifiedDate { get; }
        int ContentVersion { get; }

        ILanguageService LanguageService { get; }
        TranslationUnit Tu { get; set; }
        ISegmentViewFactory Views { get; }

        List<SegmentElement> GetAllElements();
        List<SegmentElement> GetOriginalElements();
        void Update(List<SegmentElement> elements);
        void Save();
        void RollbackChanges();
        int GetWordCount();
    }
}
