/*
 * Wraps another file and forwards every member to it. When the wrapper is built, it makes every
 * unit's target non-editable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Data.Files.BlFiles.Implementations
{
    /// <summary>
    /// A file that is read-only on disk: it opens and is checked, but its targets cannot be edited.
    /// </summary>
    public class ReadOnlyBlFile : IBlFile
    {
        private readonly IBlFile _blFile;

        public ReadOnlyBlFile(IBlFile blFile)
        {
            _blFile = blFile;
            foreach (var tu in blFile.TranslationUnits)
            {
                // Done once here, on the units present at that moment. These are the wrapped
                // file's own unit objects, so the change also shows through the wrapped file.
                tu.Target.IsEditable = false;
            }
        }

        public string FullName => _blFile.FullName;
        public string FileName => _blFile.FileName;
        public bool IsModified => _blFile.IsModified;
        public BlFileLoadStatus Status => _blFile.Status;
        public bool IsLoaded => _blFile.IsLoaded;
        public List<ITranslationUnit> TranslationUnits => _blFile.TranslationUnits;
        public LanguagePair Languages => _blFile.Languages;
        /// <summary>
        /// Writes through, so protecting the wrapper protects the wrapped file too.
        /// </summary>
        public bool IsProtected { get => _blFile.IsProtected; set => _blFile.IsProtected = value; }
        public void UpdateLanguages(LanguagePair languagePair) => _blFile.UpdateLanguages(languagePair);
        public Task UpdateSaved() => _blFile.UpdateSaved();
        public int GetWordsCount() => _blFile.GetWordsCount();
    }
}
