/*
 * Marks a checker that cannot check and carries the reason.
 */
namespace Soltenor.Grammar.Checks.Checkers
{
    public interface IFakeGrammarChecker : IGrammarChecker
    {
        string ErrorMessage { get; }
        string ErrorDescription { get; }
    }
}
