/*
 * Glossary import dialog adding a FileOk cancel event, a first-row option, an initial directory
 * and selected-directory lookup.
 */
using System.ComponentModel;

namespace Soltenor.Presentation.CustomControls
{
    public interface IOpenFileGlossaryDialog : IFileDialog
    {
        event CancelEventHandler FileOk;

        bool IgnoreTheFirstRow { get; }

        string InitialDirectory { get; set; }

        string GetSelectedDirectory();
    }
}
