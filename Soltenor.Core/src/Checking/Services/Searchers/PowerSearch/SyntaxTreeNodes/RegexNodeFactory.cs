/*
 * PowerParser creates this factory with options.Clone() and passes each term to it.
 */
using Soltenor.Core.Resources;

namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
	internal partial class RegexNodeFactory
	{
		private readonly SearchOptions _searchOptions;

		public RegexNodeFactory(SearchOptions searchOptions)
		{
			_searchOptions = searchOptions;
		}
	}
}
