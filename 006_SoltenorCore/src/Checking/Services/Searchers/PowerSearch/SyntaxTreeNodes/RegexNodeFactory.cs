using Soltenor.Core.Resources;

namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
	internal class RegexNodeFactory
	{
		private readonly SearchOptions _searchOptions;

		public RegexNodeFactory(SearchOptions searchOptions)
		{
			_searchOptions = searchOptions;
		}

		public IPowerNode Create(string pattern)
		{
			// Each term gets a fresh options clone with its own pattern, so the flags apply per
			// term and terms never share state.
			return new RegexPredicateNode(SearcherFactory.GetRegex(_searchOptions.Clone(pattern)));
		}
	}
}
