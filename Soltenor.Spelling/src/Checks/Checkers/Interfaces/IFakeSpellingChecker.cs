/*
 * Extends the checker contract with an error message and a description to report.
 */
namespace Soltenor.Spelling.Checks.Checkers.Interfaces
{
    public interface IFakeSpellingChecker : ISpellingChecker
    {
        string GetErrorMessage();
        string GetErrorDescription();
    }
}
