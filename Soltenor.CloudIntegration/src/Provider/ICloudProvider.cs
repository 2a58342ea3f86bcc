/*
 * Declares the contract each cloud backend implements. A backend reports its CloudType and
 * CloudFolder, authenticates from a CloudAuthParameter, lists or looks up projects, and lists a
 * project's files. It also downloads and uploads whole files and uploads single translation
 * strings. Every asynchronous member takes an optional CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Soltenor.CloudIntegration.Provider
{
    public interface ICloudProvider
    {
        CloudType CloudType { get; }

        string CloudFolder { get; }

        Task<bool> AuthentificationAsync(CloudAuthParameter cloudAuthParameter, CancellationToken ct = default);

        Task<IEnumerable<CloudProject>> GetProjectsAsync(CancellationToken ct = default);

        /// <summary>
        /// Overload that narrows the project list by a name filter; how the filter matches is left
        /// to each implementation.
        /// </summary>
        Task<IEnumerable<CloudProject>> GetProjectsAsync(string nameFilter, CancellationToken ct = default);

        Task<CloudProject> GetProjectAsync(string projectId, CancellationToken ct = default);

        Task<IEnumerable<CloudFile>> GetFilesAsync(CloudProject cloudProject, CancellationToken ct = default);

        Task<string> DownloadFileAsync(CloudFile cloudFile, CancellationToken ct = default);

        string GetExpectedFilePath(CloudFile cloudFile);

        Task UploadFileAsync(CloudFile cloudFile, string filePath, CancellationToken ct = default);
        
        /// <summary>
        /// Unlike UploadFileAsync, this returns a bool outcome and carries one string's key,
        /// context and translation.
        /// </summary>
        Task<bool> UploadTranslationStringAsync(CloudFile cloudFile, string filePath, string key, string context, string translation, CancellationToken ct = default);
    }
}
