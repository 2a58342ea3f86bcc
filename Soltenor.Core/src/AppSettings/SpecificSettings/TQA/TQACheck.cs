/*
 * Pairs a check group's title with the error kinds listed under it, as a view-model object.
 */
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Mvvm;

namespace Soltenor.Core.AppSettings.SpecificSettings.TQA
{
    public class TQACheck : ViewModelBase
    {
        public string CheckGroup { get; set; }

        public CheckErrorKind[] ErrorKinds { get; set; }
    }
}
