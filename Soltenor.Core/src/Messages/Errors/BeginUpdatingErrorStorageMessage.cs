/*
 * Same shape: a check error plus an error type string, both settable.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.Messages.Errors
{
    public class BeginUpdatingErrorStorageMessage
    {
        public  CheckError Error { get; set; }
        public  string ErrorType { get; set; }
    }
}
