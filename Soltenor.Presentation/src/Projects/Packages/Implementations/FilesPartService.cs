/*
 * Stores the project's file list as JSON entries holding the path, the source and target language
 * codes and a protection flag. Loading adds those files again and restores each entry onto its
 * file. Files are added first with default parameters and then looked up by path; only the
 * language pair and protection are reapplied.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Tasks;
using Soltenor.Presentation.Projects.Packages.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Serialization;

namespace Soltenor.Presentation.Projects.Packages.Implementations
{
    /// <summary>
    /// The project's files: each path with the languages and protection it had; loading adds the files
    /// again and applies them.
    /// </summary>
    [Export]
    internal class FilesPartService : IPackagePartService
    {
        private readonly IBlFileService _blFileService;
        private readonly ILanguageService _languageService;
        private readonly IJsonSerializationService _serializationService;

        [ImportingConstructor]
        public FilesPartService(IBlFileService blFileService, ILanguageService languageService, IJsonSerializationService serializationService)
        {
            _blFileService = blFileService;
            _languageService = languageService;
            _serializationService = serializationService;
        }

        public string Uri => "/files.json";

        public async Task LoadAsync(byte[] data, string projectPath, TaskCriteria criteria)
        {
            var entries = _serializationService.Deserialized<List<ProjectFileEntry>>(data);
            // All files are added in one call before any entry is applied, since GetFile below can
            // only find files already added.
            await _blFileService.AddFilesAsync(entries.Select(x => x.Path), FileParameters.Default, criteria);
            foreach (var entry in entries)
            {
                var file = _blFileService.GetFile(entry.Path);
                // A path for which the add produced no file is skipped, so one missing file does
                // not stop the rest.
                if (file == null)
                    continue;
                // The language service turns the codes back into languages. The pair is applied
                // only when it differs from what the file got on adding, which spares an
                // UpdateLanguages call.
                var languages = new LanguagePair(_languageService.Get(entry.SourceLanguage, false), _languageService.Get(entry.TargetLanguage, false));
                if (!languages.Equals(file.Languages))
                    file.UpdateLanguages(languages);
                file.IsProtected = entry.IsProtected;
            }
        }

        public Task<ProjectPart> SaveAsync(string projectPath)
        {
            // Only the language codes are written; Load rebuilds the Language objects from them.
            var entries = _blFileService.GetAllFiles().Select(x => new ProjectFileEntry
            {
                Path = x.FullName,
                SourceLanguage = x.Languages.Source.Code,
                TargetLanguage = x.Languages.Target.Code,
                IsProtected = x.IsProtected
            }).ToList();
            return Task.FromResult(new ProjectPart { Uri = Uri, ContentType = "application/json", Data = _serializationService.Serialized(entries) });
        }

        [DataContract]
        public class ProjectFileEntry
        {
            [DataMember] public string Path { get; set; }
            [DataMember] public string SourceLanguage { get; set; }
            [DataMember] public string TargetLanguage { get; set; }
            [DataMember] public bool IsProtected { get; set; }
        }
    }
}
