/*
 * Carries one check error through a public setter.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.Messages.Errors
{
    public class GroupIgnoreMessage
    {
        public CheckError LastChangedError { get; set; }
    }
}
