/*
 * Sends notifications about the open files: list changed, files cleared, project changed, a file
 * added, removed or saved, and a translation unit's target changed. The saved notification also
 * carries a list of changed position strings.
 */
using System.Collections.Generic;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    public interface IBlFileNotificationService
    {
        void SendFilesListChangedNotification();
        void SendClearFilesNotification();
        void SendProjectChangedNotification();
        void SendFileAddedNotification(IBlFile file);
        void SendFileRemovedNotification(IBlFile file);
        void SendTranslationUnitTargetChanged(ITranslationUnit translationUnit);
        void SendFileSavedNotification(IBlFile file, List<string> changedPositions);
    }
}
