/*
 * Base for report tab view models, with header text and a visibility that defaults to true.
 */
using Soltenor.Core.Mvvm;

namespace Soltenor.Presentation.Report.ViewModels
{
    public abstract class TabViewModel : ViewModelBase
    {
        public abstract string HeaderInfo { get; }
        public virtual bool IsVisible => true;
    }
}
