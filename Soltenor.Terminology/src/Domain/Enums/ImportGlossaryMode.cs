/*
 * Glossary import modes, passed to the column selection window.
 */
namespace Soltenor.Terminology.Domain.Enums
{
    public enum ImportGlossaryMode
    {
        Correct,
        Forbidden,
        Universal,
        WithNotes
    }
}
