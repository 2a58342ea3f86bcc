namespace Soltenor.Grammar.Domain
{
    /// <summary>
    /// One replacement for an error span of the checked text; ErrorEnd is inclusive.
    /// </summary>
    public class GrammarSuggestion
    {
        public int ErrorStart { get; set; }
        public int ErrorEnd { get; set; }
        public string Description { get; set; }
        public string Suggestion { get; set; }
    }
}
