namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch.SyntaxTreeNodes
{
    /// <summary>
    /// Builds regex nodes from the shared search options, changing only the pattern for each call.
    /// </summary>
    internal class RegexNodeFactory
    {
        #region Fields

        private readonly SearchOptions _options;

        #endregion

        #region Ctor

        public RegexNodeFactory(SearchOptions options)
        {
            _options = options;
        }

        #endregion

        #region Methods

        public RegexNode Create(string nodePattern)
        {
            try
            {
                // Mutates the shared options instance, so later calls leave the last pattern in
                // it.
                _options.Pattern = nodePattern;
                var pattern = SearcherFactory.GetRegex(_options);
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
