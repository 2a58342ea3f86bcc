/*
 * Carries one source term string through a public setter.
 */
namespace Soltenor.Core.Messages.Errors
{
    public class TerminologyUpdatedMessage
    {
        public string SourceTerm { get; set; }
    }
}
