/*
 * Stores and restores the per-file error states as one JSON part of a project package. Saving
 * builds a map from each loaded file's full path to what the error state service holds for it.
 * Loading hands each file's map back to that service by path; the factory places this part after
 * the files part.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Tasks;
using Soltenor.Presentation.Projects.Packages.Interfaces;
using Soltenor.Utilities.Serialization;

namespace Soltenor.Presentation.Projects.Packages.Implementations
{
    /// <summary>
    /// The states the user gave errors (ignored, commented), per file, so the next check finds them again.
    /// </summary>
    [Export]
    internal class ErrorStatesPartService : IPackagePartService
    {
        private readonly IErrorStateService _errorStateService;
        private readonly IBlFileService _blFileService;
        private readonly IJsonSerializationService _serializationService;

        [ImportingConstructor]
        public ErrorStatesPartService(IErrorStateService errorStateService, IBlFileService blFileService, IJsonSerializationService serializationService)
        {
            _errorStateService = errorStateService;
            _blFileService = blFileService;
            _serializationService = serializationService;
        }

        public string Uri => "/errorstates.json";

        public Task LoadAsync(byte[] data, string projectPath, TaskCriteria criteria)
        {
            // The inner key is an unsigned 64-bit number per error; keys and values pass to Load
            // unchanged.
            var states = _serializationService.Deserialized<Dictionary<string, Dictionary<ulong, ErrorStateInfo>>>(data);
            foreach (var file in states)
                _errorStateService.Load(file.Key, file.Value);
            return Task.CompletedTask;
        }

        public Task<ProjectPart> SaveAsync(string projectPath)
        {
            // Distinct drops repeated paths, which ToDictionary would otherwise reject with a
            // duplicate key exception.
            var states = _blFileService.GetAllFiles().Select(x => x.FullName).Distinct()
                .ToDictionary(x => x, x => _errorStateService.GetInfo(x));
            return Task.FromResult(new ProjectPart { Uri = Uri, ContentType = "application/json", Data = _serializationService.Serialized(states) });
        }
    }
}
