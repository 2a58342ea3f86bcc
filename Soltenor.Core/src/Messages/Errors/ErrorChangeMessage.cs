/*
 * Pairs an integer index with a changed check error; both are settable.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.Messages.Errors
{
    public class ErrorChangeMessage
    {
        public int Index { get; set; }
        public CheckError ChangedError { get; set; }
    }
}
