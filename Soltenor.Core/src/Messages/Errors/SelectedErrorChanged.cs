/*
 * The selected check error is set once by the constructor and has only a private setter.
 */
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Core.Messages.Errors
{
    public class SelectedErrorChanged
    {
        public CheckError SelectedError { get; private set; }

        public SelectedErrorChanged(CheckError selected)
        {
            SelectedError = selected;
        }
    }
}
