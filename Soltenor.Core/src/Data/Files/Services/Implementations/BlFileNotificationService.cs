/*
 * Turns each file event into one message published on the event bus. This tells subscribers about
 * added, removed, saved and cleared files, a changed file list or project, and an edited target.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Messages.Files;
using Soltenor.Core.Messages.Segments;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
    [Export(typeof(IBlFileNotificationService))]
    internal class BlFileNotificationService : IBlFileNotificationService
    {
        private readonly IEventBus _eventBus;

        [ImportingConstructor]
        public BlFileNotificationService(IEventBus eventBus)
        {
            _eventBus = eventBus;
        }

        /// <summary>
        /// Publishes the shared FilesListChangedMessage.Default instance each time, while the other
        /// methods create a new message on every call.
        /// </summary>
        public void SendFilesListChangedNotification() => _eventBus.Publish(FilesListChangedMessage.Default);
        public void SendClearFilesNotification() => _eventBus.Publish(new FilesClearMessage());
        public void SendProjectChangedNotification() => _eventBus.Publish(new ProjectChangedMessage());
        public void SendFileAddedNotification(IBlFile file) => _eventBus.Publish(new FileAddedMessage(file));
        public void SendFileRemovedNotification(IBlFile file) => _eventBus.Publish(new FileRemovedMessage(file));
        public void SendTranslationUnitTargetChanged(ITranslationUnit translationUnit) => _eventBus.Publish(new TranslationUnitTargetChanged(translationUnit));
        /// <summary>
        /// The changed positions are passed on as given, in the message together with the saved
        /// file.
        /// </summary>
        public void SendFileSavedNotification(IBlFile file, List<string> changedPositions) => _eventBus.Publish(new FileSavedMessage(file, changedPositions));
    }
}
