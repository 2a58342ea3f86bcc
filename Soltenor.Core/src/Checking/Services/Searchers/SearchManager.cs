/*
 * Searches translation units by running separate searchers over the source and target segments.
 * For each call it builds a searcher, a segment view and a mode filter once, then applies them to
 * each unit in order. It keeps the units the filter accepts, with their source and target ranges.
 * The single-unit overload returns null when its unit is filtered out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Views;

namespace Soltenor.Core.Checking.Services.Searchers
{
	[Export(typeof(ISearchManager))]
	internal class SearchManager : ISearchManager
	{
		public List<TuRanges> Search(List<ITranslationUnit> units, SearchMode mode, SearchOptions sourceOptions, SearchOptions targetOptions)
		{
			var sourceSearcher = SearcherFactory.GetSearcher(sourceOptions);
			var targetSearcher = SearcherFactory.GetSearcher(targetOptions);
			var sourceSearchView = GetSearchView(sourceOptions);
			var targetSearchView = GetSearchView(targetOptions);
			var tuFilter = GetFilter(mode, sourceOptions, targetOptions);

			return Search(units, sourceSearcher, targetSearcher, sourceSearchView, targetSearchView, tuFilter);
		}

		public TuRanges Search(ITranslationUnit tu, SearchMode mode, SearchOptions sourceOptions, SearchOptions targetOptions)
		{
			return Search(new List<ITranslationUnit> { tu }, mode, sourceOptions, targetOptions).FirstOrDefault();
		}
		protected List<TuRanges> Search(List<ITranslationUnit> units, ISearcher sourceSearcher, ISearcher targetSearcher,
			Func<ISegment, ISegmentView> sourceSearchView, Func<ISegment, ISegmentView> targetSearchView,
			Func<List<SegmentRange>, List<SegmentRange>, bool> filter)
		{
			// Both sides are searched for every unit before the filter runs, and ToList runs the
			// query.
			return units
				.Select(tu =>
					new { tu, sourceRanges = sourceSearcher.Search(sourceSearchView(tu.Source))})
				.Select(a =>
					new { a, targetRanges = targetSearcher.Search(targetSearchView(a.tu.Target)) })
				.Where(a =>
					filter(a.a.sourceRanges, a.targetRanges))
				.Select(a =>
					new TuRanges(a.a.tu, a.a.sourceRanges, a.targetRanges))
				.ToList();
		}
		protected Func<ISegment, ISegmentView> GetSearchView(SearchOptions options)
		{
			// Excluding tags searches text with tags and locks removed. Including them still skips
			// locked content.
			if (!options.IncludeTags)
			{
				return x => x.Views.OmitTagsAndLocks;
			}
			return x => x.Views.OriginalSkipLocks;
		}

		protected Func<List<SegmentRange>, List<SegmentRange>, bool> GetFilter(SearchMode mode, SearchOptions sourceOptions, SearchOptions targetOptions)
		{
			switch (mode)
			{
				case SearchMode.SourceAndTarget:
					return (source, target) =>
					{

						// A side with an empty pattern does not veto. For example, source matches
						// with an empty target pattern keep the unit, but a whitespace-only
						// pattern counts as a real pattern.
						if (source.Any() && target.Any())
						{
							return true;
						}

						if (source.Any() && string.IsNullOrEmpty(targetOptions.Pattern))
						{
							return true;
						}

						return target.Any() && string.IsNullOrEmpty(sourceOptions.Pattern);
					};
				case SearchMode.SourceNotTarget:
					return (source, target) => source.Any() && !target.Any();
				case SearchMode.TargetNotSource:
					return (source, target) => target.Any() && !source.Any();
				case SearchMode.DifferentAmountInSourceAndTarget:
					// Compares range counts, so two source matches against one target match keep
					// the unit.
					return (source, target) => source.Count != target.Count;
				default:
					throw new NotSupportedException("Unknown search mode");
			}
		}
	}
}
