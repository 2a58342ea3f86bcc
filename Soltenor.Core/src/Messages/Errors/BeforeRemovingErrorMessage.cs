/*
 * Data holder pairing a check error with an error type string.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.Messages.Errors
{
    public class BeforeRemovingErrorMessage
    {
        public CheckError Error { get; set; }
        public string ErrorType { get; set; }
    }
}
