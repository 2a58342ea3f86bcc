/*
 * Remembers the last folder used by each kind of dialog, in the DialogDirectories map of the
 * configuration settings. GetDirectory returns an empty string when nothing is stored for the type
 * or when the stored folder no longer exists, so stale paths are never handed to a dialog.
 * SaveDirectory overwrites the entry or adds it.
 */
using System.ComponentModel.Composition;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Domain;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.UI.Services.Implementations
{
    [Export(typeof(IDialogDirectoryService))]
    internal class DialogDirectoryService : IDialogDirectoryService
    {
        private readonly IConfigSettings _settings;
        private readonly IDirectory _directory;

        [ImportingConstructor]
        public DialogDirectoryService(IConfigSettings settings, IDirectory directory)
        {
            _settings = settings;
            _directory = directory;
        }

        public string GetDirectory(DialogType dialogType)
        {
            var dialogDirs =
                _settings.Paths.DialogDirectories;
            // For example, a folder that was saved and later deleted yields "" here instead of the
            // old path.
            if (!dialogDirs.ContainsKey(dialogType) || !_directory.Exists(dialogDirs[dialogType]))
                return string.Empty;
            return dialogDirs[dialogType];
        }

        public void SaveDirectory(DialogType dialogType, string directory)
        {
            var dialogDirs =
                _settings.Paths.DialogDirectories;
            if (dialogDirs.ContainsKey(dialogType))
                dialogDirs[dialogType] = directory;
            else
                dialogDirs.Add(dialogType, directory);
            // The edited dictionary is written back through the Paths property rather than only
            // changed in place.
            _settings.Paths.DialogDirectories = dialogDirs;
        }

    }
}
