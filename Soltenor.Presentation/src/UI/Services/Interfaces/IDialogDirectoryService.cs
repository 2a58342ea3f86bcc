/*
 * Reads and stores a directory for each DialogType.
 */
using Soltenor.Presentation.Domain;

namespace Soltenor.Presentation.UI.Services.Interfaces
{
    public interface IDialogDirectoryService
    {
        string GetDirectory(DialogType dialogType);

        void SaveDirectory(DialogType dialogType, string directory);
    }
}
