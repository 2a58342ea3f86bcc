using Soltenor.Utilities.Languages;

namespace Soltenor.Grammar.Domain
{
    /// <summary>
    /// Settings for one grammar check: the language the text is checked in.
    /// </summary>
    public class GrammarOptions
    {
        public Language Language { get; set; }
    }
}
