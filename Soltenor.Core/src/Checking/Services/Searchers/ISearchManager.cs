/*
 * Searches translation units under one SearchMode, with separate SearchOptions for source and
 * target text. One overload takes a list of units and returns a list of TuRanges, and the other
 * takes a single unit and returns one TuRanges.
 */
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Checking.Services.Searchers
{
	public interface ISearchManager
	{
		List<TuRanges> Search(List<ITranslationUnit> units, SearchMode mode, SearchOptions sourceOptions, SearchOptions targetOptions);
		TuRanges Search(ITranslationUnit tu, SearchMode mode, SearchOptions sourceOptions, SearchOptions targetOptions);
	}
}
