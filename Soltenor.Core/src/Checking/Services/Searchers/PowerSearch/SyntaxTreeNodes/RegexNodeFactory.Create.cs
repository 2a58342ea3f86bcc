namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
    /// <summary>
    /// Builds regex nodes from the shared search options, changing only the pattern for each call.
    /// </summary>
    internal partial class RegexNodeFactory
    {
        #region Methods

        public RegexNode Create(string nodePattern)
        {
            try
            {
                // Each term gets a fresh options clone with its own pattern, so terms never share
                // state.
                var pattern = SearcherFactory.GetRegex(_searchOptions.Clone(nodePattern));
                return new RegexNode(pattern);
            }
            catch (System.Exception ex)
            {
                // Any failure to build the regex is surfaced as a parse error that carries only
                // the original message.
                throw new PowerParseRegexException(ex.Message);
            }
        }

        #endregion
    }
}
