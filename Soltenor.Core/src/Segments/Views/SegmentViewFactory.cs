/*
 * Creates and caches the text views of a list of segment elements. Each view is built on first
 * request and stored under a key that joins its name or options with the Id of the language in
 * effect. That language is the unit's target language when the owning segment is the unit's
 * target, and its source language otherwise. ClearViewCache and Dispose drop all cached views.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Soltenor.Core.Segments.Enums;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Segments.Views
{
    /// <summary>
    /// Builds the views of a segment's elements; the segment's language comes from its unit when
    /// the view is first asked for.
    /// </summary>
    public class SegmentViewFactory : ISegmentViewFactory
    {
        private readonly List<SegmentElement> _elements;
        private readonly ILanguageService _languageService;
        /// <summary>
        /// Keys end with "|" and a language Id, so the same view for another language is a separate
        /// entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISegmentView> _cache = new ConcurrentDictionary<string, ISegmentView>();

        public SegmentViewFactory(List<SegmentElement> elements, ILanguageService languageService)
        {
            _elements = elements;
            _languageService = languageService;
        }

        /// <summary>
        /// Set by the segment that owns the factory, so views know their language.
        /// </summary>
        public ISegment Segment { get; set; }

        private Language Language
        {
            get
            {
                // Until Segment is set and has a unit, views are built and cached for
                // Language.Unresolved.
                var tu = Segment?.Tu;
                if (tu == null) return Language.Unresolved;
                // Reference equality decides between target and source, so a source segment whose
                // content equals the target's still gets the source language.
                return ReferenceEquals(tu.Target, Segment) ? tu.Languages.Target : tu.Languages.Source;
            }
        }

        private ISegmentView Get(string key, Func<Language, ISegmentView> create)
        {
            // The language is read once, so the key and the created view agree on it.
            var language = Language;
            // Under concurrent first requests the delegate may run more than once, but every
            // caller gets the single stored view.
            return _cache.GetOrAdd(key + "|" + language.Id, k => create(language));
        }

        /// <summary>
        /// The named views use the language's own culture and compare case-sensitively.
        /// </summary>
        public ISegmentView OmitTags => Get("OmitTags", l => new OmitTagsSegmentView(_elements, l.Culture, l, true));
        public ISegmentView PreserveTags => Get("PreserveTags", l => new PreserveTagsSegmentView(_elements, l.Culture, l, true));
        public ISegmentView Original => Get("Original", l => new OriginalSegmentView(_elements, l.Culture, l, true));
        public ISegmentView SpaceTags => Get("SpaceTags", l => new SpaceTagsSegmentView(_elements, l.Culture, l, true, TagValueType.MainValue));
        public ISegmentView AlternativeSpaceTags => Get("AlternativeSpaceTags", l => new SpaceTagsSegmentView(_elements, l.Culture, l, true, TagValueType.AlternativeValue));
        public ISegmentView OmitTagsCleanLocks => Get("OmitTagsCleanLocks", l => new OmitTagsCleanLocksSegmentView(_elements, l.Culture, l, true));
        public ISegmentView OmitTagsAndLocks => Get("OmitTagsAndLocks", l => new OmitTagsAndLocksSegmentView(_elements, l.Culture, l, true));
        public ISegmentView OriginalSkipLocks => Get("OriginalSkipLocks", l => new OriginalSkipLocksSegmentView(_elements, l.Culture, l, true));

        public ISegmentView GetView(ViewType viewType, CultureInfo culture, bool caseSensitive, TagValueType tagValueType = TagValueType.MainValue)
        {
            // Every option is part of the key. A null culture gives an empty name in the key, and
            // the view is then built with a null culture.
            return Get($"{viewType}|{culture?.Name}|{caseSensitive}|{tagValueType}", l =>
            {
                switch (viewType)
                {
                    case ViewType.XmlEncode:
                        return new OmitTagsSegmentView(_elements, culture, l, caseSensitive);
                    case ViewType.CharacterCaseInsensitive:
                        return new SpaceTagsSegmentView(_elements, culture, l, caseSensitive, tagValueType);
                    // OriginalText and any other value get the full-text view.
                    default:
                        return new OriginalSegmentView(_elements, culture, l, caseSensitive);
                }
            });
        }

        public void ClearViewCache()
        {
            _cache.Clear();
        }

        public void Dispose()
        {
            _cache.Clear();
        }
    }
}
