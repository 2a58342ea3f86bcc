/*
 * Engine kinds; SpellingChecker maps Word and Hunspell to Mandatory and the rest to Optional.
 */
namespace Soltenor.Spelling.Domain
{
    public enum SpellingEngineType
    {
        Word,
        Hunspell,
        UserDictionary,
        Undefined
    }
}
