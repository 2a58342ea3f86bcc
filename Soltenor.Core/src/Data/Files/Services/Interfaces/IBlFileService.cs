/*
 * Declares the session's file operations. They add files by path, each add returning an
 * IBlFileContainer, and remove some or all files. They also list and save files and tell which
 * paths are supported.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Tasks;

namespace Soltenor.Core.Data.Files.Services.Interfaces
{
    /// <summary>
    /// Loads, keeps, saves and removes the bilingual files of the session.
    /// </summary>
    public interface IBlFileService
    {
        bool IsLoadingFiles { get; }
        IBlFile GetFile(string path);
        /// <summary>
        /// Each add overload takes the same path or paths, optionally with FileParameters, and for
        /// several files also with a TaskCriteria.
        /// </summary>
        Task<IBlFileContainer> AddFileAsync(string path);
        Task<IBlFileContainer> AddFileAsync(string path, FileParameters parameters);
        Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths);
        Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths, FileParameters parameters);
        Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths, FileParameters parameters, TaskCriteria taskCriteria);
        /// <summary>
        /// Removal comes in single, batch and whole-session forms. The batch and whole-session
        /// forms also have asynchronous variants, each with or without FileParameters.
        /// </summary>
        void RemoveFile(IBlFile file);
        void RemoveFile(IBlFile file, FileParameters parameters);
        void RemoveFiles(IEnumerable<IBlFile> files);
        void RemoveFiles(IEnumerable<IBlFile> files, FileParameters parameters);
        void RemoveAllFiles();
        void RemoveAllFiles(FileParameters parameters);
        Task RemoveFilesAsync(IEnumerable<IBlFile> files);
        Task RemoveFilesAsync(IEnumerable<IBlFile> files, FileParameters parameters);
        Task RemoveAllFilesAsync();
        Task RemoveAllFilesAsync(FileParameters parameters);
        List<IBlFile> GetAllFiles();
        List<IBlFile> GetLoadedFiles();
        Task SaveFile(IBlFile file);
        IEnumerable<string> GetStoragesInfo();
        /// <summary>
        /// GetSupportedFiles is the batch form of this check over several paths.
        /// </summary>
        bool IsFileSupported(string path);
        IEnumerable<string> GetSupportedFiles(IEnumerable<string> paths);
    }
}
