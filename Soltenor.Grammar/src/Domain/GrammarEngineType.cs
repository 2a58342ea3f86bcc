/*
 * Enumerates grammar engine types; Word is the only one.
 */
namespace Soltenor.Grammar.Domain
{
    public enum GrammarEngineType
    {
        Word
    }
}
