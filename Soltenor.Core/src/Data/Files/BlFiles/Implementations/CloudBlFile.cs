/*
 * Decorates an existing IBlFile with the cloud storage type and cloud file it came from. Every
 * IBlFile member, including IsProtected writes and UpdateSaved, is forwarded to the wrapped
 * instance, so load state, units and languages stay those of the inner file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.CloudIntegration;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Data.Files.BlFiles.Implementations
{
    public class CloudBlFile : IBlFile
    {
        private readonly IBlFile _blFile;
        
        /// <summary>
        /// The cloud details are fixed at construction, and their private setters mean only this
        /// class could change them.
        /// </summary>
        public CloudBlFile(IBlFile blFile, CloudType cloudType, CloudFile cloudFile)
        {
            CloudType = cloudType;
            CloudFile = cloudFile;
            _blFile = blFile;
        }

        public string FullName => _blFile.FullName;
        public string FileName => _blFile.FileName;
        public bool IsModified => _blFile.IsModified;
        public BlFileLoadStatus Status => _blFile.Status;
        public bool IsLoaded => _blFile.IsLoaded;
        public List<ITranslationUnit> TranslationUnits => _blFile.TranslationUnits;
        public LanguagePair Languages => _blFile.Languages;
        public bool IsProtected
        {
            get => _blFile.IsProtected;
            set => _blFile.IsProtected = value;
        }

        public void UpdateLanguages(LanguagePair languagePair)
        {
            _blFile.UpdateLanguages(languagePair);
        }

        /// <summary>
        /// Returns the inner file's task unchanged, so callers await the wrapped save update
        /// directly.
        /// </summary>
        public Task UpdateSaved()
        {
            return _blFile.UpdateSaved();
        }

        public CloudType CloudType { get; private set; }
        public CloudFile CloudFile { get; private set; }

        public int GetWordsCount()
        {
            return _blFile.GetWordsCount();
        }
    }
}
