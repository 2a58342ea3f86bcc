/*
 * Caches one view per translation unit in a thread-safe dictionary so that checks can share it.
 * GetView reuses a cached view and ignores the criteria when one exists. GetNewView always builds
 * a fresh view from the given criteria but carries over the term ranges of any cached one.
 * ClearState empties the cache, and GetAllViews exposes what it holds.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using Soltenor.Core.Segments;
using Soltenor.Terminology.Checks.Services.Interfaces;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.TranslationUnits;

namespace Soltenor.Terminology.Checks.Services.Implementations
{
    [Export(typeof(ITranslationUnitViewFactory))]
    class TranslationUnitViewFactory : ITranslationUnitViewFactory
    {
        private readonly ConcurrentDictionary<ITranslationUnit, TranslationUnitView>
            _cache =
                new ConcurrentDictionary<ITranslationUnit, TranslationUnitView>();

        public TranslationUnitView GetView(ITranslationUnit translationUnit, TranslationUnitViewCriteria criteria) =>
            _cache.GetOrAdd(translationUnit, x => new TranslationUnitView(x, criteria));

        public TranslationUnitView GetNewView(ITranslationUnit translationUnit, TranslationUnitViewCriteria criteria) =>
            _cache.AddOrUpdate(translationUnit, x => new TranslationUnitView(x, criteria),
                (x, y) =>
                {
                    var result = new TranslationUnitView(x, criteria);
                    // Term ranges gathered for the previous view are kept, so rebuilding a view
                    // with new criteria does not lose them.
                    result.TermRanges.AddRange(y.TermRanges);
                    return result;
                });

        public void ClearState()
        {
            _cache.Clear();
        }

        public IEnumerable<TranslationUnitView> GetAllViews()
        {
            // ConcurrentDictionary.Values is a snapshot taken at call time, so views added later
            // are not included.
            return _cache.Values;
        }
    }
}
