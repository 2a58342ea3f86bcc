/*
 * Checks one word under given options and exposes the checker's Mandatory, Optional or Fake
 * category.
 */
using Soltenor.Spelling.Domain;


namespace Soltenor.Spelling.Checks.Checkers.Interfaces
{
    public interface ISpellingChecker
    {
        SpellingCheckerType CheckerType { get; }
        CheckSpellingResult Check(string word, SpellingOptions options);
    }
}
