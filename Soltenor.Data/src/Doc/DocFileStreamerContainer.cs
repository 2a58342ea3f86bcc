using System;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Data.Formats.Txt;
using Soltenor.Utilities.Languages;

namespace Soltenor.Data.Formats.Doc
{
    /// <summary>
    /// Bilingual Word documents (.doc, .docx, .rtf), read and written through MS Word, which holds
    /// the document while it is read or changed. Units are marked in the document's text as in
    /// segmented text files. Without Word the file cannot be opened and loading fails.
    /// </summary>
    public class DocFileStreamerContainer : IBlFileStreamer
    {
        public IBlFile LoadBlFile(Stream fileStream, string fileName)
        {
            return InWord(fileName, true, document =>
                new BlFile(fileName, TxtFileStreamer.ParseUnits((string)document.Content.Text, ServiceLocator.Current.GetInstance<ILanguageService>()), LanguagePair.Unresolved));
        }

        /// <summary>
        /// Word edits a copy of the original: each changed target's range gets the new text, from
        /// the last unit back so that earlier ranges keep their places.
        /// </summary>
        public void SaveBlFile(Stream originFileStream, IBlFile loadedFile, Stream modifedFileStream)
        {
            var copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(loadedFile.FullName));
            using (var copyStream = File.Create(copy))
                originFileStream.CopyTo(copyStream);
            try
            {
                InWord(copy, false, document =>
                {
                    var targets = TxtFileStreamer.GetTargets((string)document.Content.Text);
                    var units = loadedFile.TranslationUnits;
                    for (var i = Math.Min(targets.Count, units.Count) - 1; i >= 0; i--)
                    {
                        if (units[i].Target.HasChanges)
                            document.Range(targets[i].Index, targets[i].Index + targets[i].Length).Text = TxtFileStreamer.GetText(units[i].Target);
                    }
                    document.Save();
                    return 0;
                });
                using (var saved = File.OpenRead(copy))
                    saved.CopyTo(modifedFileStream);
            }
            finally
            {
                File.Delete(copy);
            }
        }

        private static T InWord<T>(string path, bool readOnly, Func<dynamic, T> work)
        {
            var wordType = Type.GetTypeFromProgID("Word.Application");
            if (wordType == null)
                throw new NotSupportedException("MS Word is needed to open Word documents, and it is not installed.");
            dynamic word = Activator.CreateInstance(wordType);
            try
            {
                dynamic document = word.Documents.Open(path, false, readOnly, false);
                try
                {
                    return work(document);
                }
                finally
                {
                    document.Close(false);
                }
            }
            finally
            {
                word.Quit(false);
            }
        }
    }
}
