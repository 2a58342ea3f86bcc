/*
 * Holds a segment's elements together with a snapshot of its last saved elements. Update swaps the
 * content only when the segment is editable and the new elements differ. It then recomputes
 * HasChanges against the snapshot, bumps ContentVersion, rebuilds Views, drops the cached word
 * count and publishes TranslationUnitTargetChanged. Save makes the current elements the new
 * snapshot. RollbackChanges feeds the snapshot back through Update. Equality and hashing follow
 * element contents through a shared SegmentEqualityComparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Soltenor.Core.Domain;
using Soltenor.Core.Messages.Segments;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments.Views;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Core.Segments
{
    public class Segment: ISegment
    {
        private List<SegmentElement> _elements;
        private List<SegmentElement> _originalElements;
        private readonly ILanguageService _languageService;

        public bool IsEmpty { get { return _elements.Count == 0; } }
        public bool IsEditable { get; set;}
        public TranslationUnit Tu { get; set; }
        public bool HasChanges { get; private set; }
        public ILanguageService LanguageService { get { return _languageService; } }
        public ISegmentViewFactory Views { get; private set; }
        public DateTime? ModifiedDate { get; private set; }
        public int ContentVersion { get; private set; } = 0;
        private int? _wordCount;

        public Segment(IEnumerable<SegmentElement> elements, bool isEditable, ILanguageService languageService)
        {
            _elements = elements.ToList();
            // ToList gives the snapshot a list of its own, so it is not the same list as
            // _elements.
            _originalElements = _elements.ToList();
            _languageService = languageService;
            IsEditable = isEditable;
            Views = new SegmentViewFactory(_elements, languageService) { Segment = this };
        }

        public Segment(SegmentElement element, bool isEditable, ILanguageService languageService)
            : this(new List<SegmentElement> { element }, isEditable, languageService) { }

        public List<SegmentElement> GetAllElements()
        {
            // Returns the live list. Changes made through it skip Update, so HasChanges,
            // ContentVersion, Views and the word count are not refreshed.
            return _elements;                
        }



        public List<SegmentElement> GetOriginalElements()
        {
            return _originalElements;
        }

        public void Update(List<SegmentElement> elements)
        { 
            Update(elements, false);
        }
        public void Save()
        {
            // Both fields now point to one list. Later edits still leave the snapshot intact,
            // because Update assigns a new list instead of changing this one.
            _originalElements = _elements;
            HasChanges = false;
        }

        public void RollbackChanges()
        {
            // The rollback flag forces HasChanges to false once the snapshot is restored.
            Update(_originalElements, true);
        }

        public int GetWordCount()
        {
            if (_wordCount == null)
            {
                // Counts regex word matches in the tag-free view text. The value is cached until
                // the next content change in Update clears it.
                _wordCount =  RegexUtils.Text.WordWithApostropheRegex.Matches(Views.OmitTags.Text).Count;
            }

            return _wordCount.Value;
        }

        private void Update(List<SegmentElement> elements, bool rollback)
        {
            // Changes to a read-only segment are dropped without notice.
            if (!IsEditable)
            {
                return;
            }

            // Elements are compared by content, so passing an equal list changes nothing: no
            // version bump and no event.
            if (!_comparer.Equals(_elements, elements))
            {
                _elements = elements;
                HasChanges = !rollback && !_comparer.Equals(_elements, _originalElements);
                ModifiedDate = DateTime.UtcNow;
                ContentVersion++;
                // The old view factory is disposed before a new one is built over the new
                // elements.
                Views?.Dispose();
                Views = new SegmentViewFactory(_elements, _languageService) { Segment = this };
                _wordCount = null;
                // Needs the service locator to be set up, and it uses Tu, which the owning
                // TranslationUnit assigns.
                GetEventBus().Publish(new TranslationUnitTargetChanged(Tu));
            }
        }

        private static IEventBus GetEventBus()
        {
            return ServiceLocator.Current.GetInstance<IEventBus>();
        }
     

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a derived segment never equals a plain one.
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            var other = obj as Segment;
            return _comparer.Equals(_elements, other._elements);            
        }

        public override int GetHashCode()
        {
            // The hash is built from the contents, as Equals compares them.
            return _comparer.GetHashCode(_elements);
        }
        private static readonly SegmentEqualityComparer _comparer = new SegmentEqualityComparer();
    }
}
