/*
 * Exposes a file's names, load status, modified and protected flags, language pair and translation
 * units. IsProtected is the only settable property. UpdateLanguages takes a new LanguagePair,
 * UpdateSaved returns a Task the caller can await, and GetWordsCount returns an int.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Data.Files.BlFiles.Interfaces
{
    public interface IBlFile
    {
        string FullName { get; }
        string FileName { get; }
        bool IsModified { get; }
        BlFileLoadStatus Status { get; }
        bool IsLoaded { get; }
        List<ITranslationUnit> TranslationUnits { get; }
        LanguagePair Languages { get; }
        bool IsProtected { get; set; }
        void UpdateLanguages(LanguagePair languagePair);
        Task UpdateSaved();
        int GetWordsCount();
    }
}
