/*
 * Checker categories; SpellingChecker yields Mandatory or Optional, and the fake checker yields
 * Fake.
 */
namespace Soltenor.Spelling.Domain
{
    public enum SpellingCheckerType
    {
        Mandatory,
        Optional,
        Fake
    }
}
