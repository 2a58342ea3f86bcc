/*
 * Carries only an error type string, settable and possibly null.
 */
namespace Soltenor.Core.Messages.Errors
{
    public class EndUpdatingErrorStorageMessage
    {
        public string ErrorType { get; set; }
    }
}
