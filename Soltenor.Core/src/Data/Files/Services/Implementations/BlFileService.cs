/*
 * Keeps the in-memory list of loaded translation files. Paths are loaded on thread-pool tasks
 * through a loader from the factory, each resulting entry is registered once by FullName, and
 * additions and removals are announced through the notification service. Removal unloads each file
 * from the storage its path maps to and then schedules a delayed full garbage collection. A
 * counter of running add calls backs IsLoadingFiles, and one lock guards the file list and its
 * path set, with added and removed notifications sent outside that lock. Every segment's view
 * caches are cleared whenever an EndCheckingMessage arrives on the event bus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.FileContainers.Implementations;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Resources;
using Soltenor.Core.Tasks;
using Soltenor.Core.Messaging;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
    [Export(typeof(IBlFileService))]
    internal class BlFileService : IBlFileService
    {
        private readonly IBlFileLoaderFactory _fileLoaderFactory;
        private readonly IBlFileStorageFactory _storageFactory;
        private readonly IBlFileNotificationService _notificationService;
        private readonly ISystemUtils _systemUtils;
        private readonly IBlFileSaverFactory _blFileSaverFactory;
        /// <summary>
        /// Registered files in the order they were added; changed only together with _loadedPaths
        /// and under _lockObject.
        /// </summary>
        private readonly List<IBlFile> _loadedFiles;
        /// <summary>
        /// FullName of each registered file, so AddFile can reject a second entry with a path that
        /// is already present.
        /// </summary>
        private readonly HashSet<string> _loadedPaths = new HashSet<string>();
        private readonly object _lockObject = new object();
        /// <summary>
        /// Number of AddFileAsync and AddFilesAsync calls still running, changed only through
        /// Interlocked.
        /// </summary>
        private int _activeBatchLoads = 0;

        /// <summary>
        /// CompareExchange with 0 for both values never changes the field and returns its current
        /// value, which gives an atomic read.
        /// </summary>
        public bool IsLoadingFiles => Interlocked.CompareExchange(ref _activeBatchLoads, 0, 0) > 0;

        [ImportingConstructor]
        public BlFileService(
            IBlFileLoaderFactory fileLoaderFactory,
            IBlFileStorageFactory storageFactory,
            IBlFileNotificationService notificationService,
            ISystemUtils systemUtils,
            IBlFileSaverFactory blFileSaverFactory,
            IEventBus eventBus)
        {
            _fileLoaderFactory = fileLoaderFactory;
            _storageFactory = storageFactory;
            _notificationService = notificationService;
            _systemUtils = systemUtils;
            _blFileSaverFactory = blFileSaverFactory;
            _loadedFiles = new List<IBlFile>();

            // The handler works from a snapshot of the list, so it holds no lock while caches are
            // cleared.
            eventBus.Subscribe<EndCheckingMessage>(this, m => ClearSegmentViewCaches());
        }

        private void ClearSegmentViewCaches()
        {
            // GetAllFiles returns a copy, so files added or removed during the loop don't disturb
            // it.
            foreach (var file in GetAllFiles())
            {
                var units = file.TranslationUnits;
                if (units == null)
                {
                    continue;
                }

                foreach (var segment in units)
                {
                    segment.Source?.Views?.ClearViewCache();
                    segment.Target?.Views?.ClearViewCache();
                }
            }
        }

        public IBlFile GetFile(string path)
        {
            lock (_lockObject)
            {
                // Exact, case-sensitive string match; returns null when no file has that path, and
                // the earliest-added match otherwise.
                return _loadedFiles.FirstOrDefault(x => x.FullName == path);
            }
        }

        public async Task<IBlFileContainer> AddFileAsync(string path)
        {
            return await AddFileAsync(path, FileParameters.Default);
        }

        public async Task<IBlFileContainer> AddFileAsync(string path, FileParameters parameters)
        {
            // Counted before the load starts and uncounted in finally, so a failed load never
            // leaves IsLoadingFiles stuck at true.
            Interlocked.Increment(ref _activeBatchLoads);
            try
            {
                return await Task.Run(() => AddFile(path, parameters));
            }
            finally
            {
                Interlocked.Decrement(ref _activeBatchLoads);
                // Sent after the decrement, so a listener reading IsLoadingFiles sees this call as
                // finished; it is sent even when the load threw.
                PublishFilesListChangedNotification(parameters);
            }
        }

        public async Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths)
        {
            return await AddFilesAsync(paths, FileParameters.Default);
        }

        public async Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths, FileParameters parameters)
        {
            return await AddFilesAsync(paths, parameters, new TaskCriteria());
        }

        public async Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths, FileParameters parameters, TaskCriteria taskCriteria)
        {
            Interlocked.Increment(ref _activeBatchLoads);
            try
            {
                // One pool task per path, all run in parallel. The token only stops tasks that
                // have not started yet, and then WhenAll throws a cancellation exception. Load
                // errors inside AddFile become invalid-file entries and do not fault the tasks.
                var tasks = paths.Select(p => Task.Run(() => AddFile(p, parameters), taskCriteria.CancellationTokenSource.Token)).ToList();

                var results = await Task.WhenAll(tasks);

                // Results keep the order of paths. Example: for paths a, b, c the container of a
                // absorbs those of b and c and is returned; with no paths the result is null. A
                // path given twice still has both containers joined, though only one of them
                // registers the file.
                var firstFile = results.FirstOrDefault();
                if (firstFile != null)
                {
                    firstFile.Join(results.Skip(1));
                }

                return firstFile;
            }
            finally
            {
                Interlocked.Decrement(ref _activeBatchLoads);
                PublishFilesListChangedNotification(parameters);
            }
        }

        public void RemoveFile(IBlFile file)
        {
            RemoveFile(file, FileParameters.Default);
        }

        public void RemoveFile(IBlFile file, FileParameters parameters)
        {
            RemoveFiles(new[] { file }, parameters);
        }

        public void RemoveFiles(IEnumerable<IBlFile> files)
        {
            RemoveFiles(files, FileParameters.Default);
        }

        public void RemoveFiles(IEnumerable<IBlFile> files, FileParameters parameters)
        {
            foreach (var file in files)
            {
                // The lock is taken per file, not for the whole loop, so other threads can read
                // the list between removals.
                lock (_lockObject)
                {
                    // The path is freed only when this exact instance was registered, so passing
                    // an unregistered file leaves a registered file with the same path in place.
                    if (_loadedFiles.Remove(file))
                    {
                        _loadedPaths.Remove(file.FullName);
                    }
                }
                // Unload and the removed notification still run for a file that was not
                // registered.
                var storage = _storageFactory.GetStorage(file.FullName);
                if (storage != null)
                {
                    storage.Unload(file);
                }
                _notificationService.SendFileRemovedNotification(file);
            }

            // Scheduled once per call, not once per file, so removing many files leads to a single
            // collection.
            ScheduleGarbageCollection();
            PublishFilesListChangedNotification(parameters);
        }

        public void RemoveAllFiles()
        {
            RemoveAllFiles(FileParameters.Default);
        }

        public void RemoveAllFiles(FileParameters parameters)
        {
            // The list and path set are emptied under one lock before any unloading, so files
            // added during the unload are not unloaded.
            var allFiles = DetachAllFiles();

            UnloadStorages(allFiles);

            // One clear notification takes the place of the per-file removed notifications that
            // RemoveFiles sends.
            _notificationService.SendClearFilesNotification();

            ScheduleGarbageCollection();
            PublishFilesListChangedNotification(parameters);
        }

        public Task RemoveFilesAsync(IEnumerable<IBlFile> files)
        {
            return RemoveFilesAsync(files, FileParameters.Default);
        }

        public async Task RemoveFilesAsync(IEnumerable<IBlFile> files, FileParameters parameters)
        {
            // Materialized because the sequence is walked twice, once on the pool thread and once
            // for the notifications.
            var filesList = files.ToList();

            await Task.Run(() =>
            {
                foreach (var file in filesList)
                {
                    lock (_lockObject)
                    {
                        if (_loadedFiles.Remove(file))
                        {
                            _loadedPaths.Remove(file.FullName);
                        }
                    }
                    var storage = _storageFactory.GetStorage(file.FullName);
                    if (storage != null)
                    {
                        storage.Unload(file);
                    }
                }
            });

            // Notifications are sent from the awaiting caller's context, and only after every file
            // has been unloaded.
            foreach (var file in filesList)
            {
                _notificationService.SendFileRemovedNotification(file);
            }

            ScheduleGarbageCollection();
            PublishFilesListChangedNotification(parameters);
        }

        public Task RemoveAllFilesAsync()
        {
            return RemoveAllFilesAsync(FileParameters.Default);
        }

        public async Task RemoveAllFilesAsync(FileParameters parameters)
        {
            // Detached before the await, so the list is already empty when control first returns
            // to the caller.
            var allFiles = DetachAllFiles();

            await Task.Run(() => UnloadStorages(allFiles));

            _notificationService.SendClearFilesNotification();

            ScheduleGarbageCollection();
            PublishFilesListChangedNotification(parameters);
        }

        private List<IBlFile> DetachAllFiles()
        {
            lock (_lockObject)
            {
                var allFiles = _loadedFiles.ToList();
                _loadedFiles.Clear();
                _loadedPaths.Clear();
                return allFiles;
            }
        }

        private void UnloadStorages(IEnumerable<IBlFile> files)
        {
            foreach (var file in files)
            {
                var storage = _storageFactory.GetStorage(file.FullName);
                if (storage != null)
                {
                    storage.Unload(file);
                }
            }
        }

        public List<IBlFile> GetAllFiles()
        {
            lock (_lockObject)
            {
                return _loadedFiles.ToList();
            }
        }

        public List<IBlFile> GetLoadedFiles()
        {
            lock (_lockObject)
            {
                // Monitor locks are reentrant, so the nested lock inside GetAllFiles does not
                // deadlock.
                return GetAllFiles().Where(x => x.IsLoaded).ToList();
            }
        }

        public async Task SaveFile(IBlFile file)
        {
            // A new saver is created for each call, and the factory picks it from the file itself.
            var saver = _blFileSaverFactory.Create(file);
            await saver.SaveBlFile(file);
        }

        public IEnumerable<string> GetStoragesInfo()
        {
            return _storageFactory.GetStoragesInfo();
        }

        public bool IsFileSupported(string path)
        {
            return _storageFactory.IsFileSupported(path);
        }

        /// <summary>
        /// Lazy iterator: nothing on disk is checked until the result is enumerated. Directories
        /// are searched through all their subdirectories, and a path that is neither an existing
        /// directory nor an existing supported file yields nothing.
        /// </summary>
        public IEnumerable<string> GetSupportedFiles(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                if (_systemUtils.Directory.Exists(path))
                {
                    foreach (var file in _systemUtils.Directory.GetFiles(path, "*.*", System.IO.SearchOption.AllDirectories).Where(IsFileSupported))
                    {
                        yield return file;
                    }
                }
                else if (_systemUtils.File.Exists(path) && IsFileSupported(path))
                {
                    yield return path;
                }
            }
        }

        /// <summary>
        /// Loads one path and registers its entries. An exception from creating the loader or from
        /// loading becomes an InvalidBlFile with status Failed and the exception message; an
        /// unsupported path gets status Unsupported without calling the loader.
        /// </summary>
        private IBlFileContainer AddFile(string path, FileParameters parameters)
        {
            IBlFileContainer blFileContainer;
            try
            {
                var blFileLoader = _fileLoaderFactory.Create(parameters);

                blFileContainer = _storageFactory.IsFileSupported(path)
                    ? blFileLoader.LoadBlFile(path)
                    : BlFileContainer.Box(new InvalidBlFile(path, BlFileLoadStatus.Unsupported, BlFileLoadStatusMessages.Unsupported));
            }
            catch (Exception ex)
            {
                blFileContainer = BlFileContainer.Box(new InvalidBlFile(path, BlFileLoadStatus.Failed, ex.Message));
            }

            var newFiles = new List<IBlFile>();
            lock (_lockObject)
            {
                foreach (var file in blFileContainer.Entires)
                {
                    // HashSet.Add returns false for a FullName that is already registered, so such
                    // an entry stays in the returned container but is neither listed nor announced
                    // again.
                    if (_loadedPaths.Add(file.FullName))
                    {
                        _loadedFiles.Add(file);
                        newFiles.Add(file);
                    }
                }
            }
            // Added notifications are sent only after the lock is released.
            foreach (var file in newFiles)
            {
                _notificationService.SendFileAddedNotification(file);
            }
            return blFileContainer;
        }

        /// <summary>
        /// Static, so every instance of the service shares one pending collection.
        /// </summary>
        private static readonly object _gcTimerLock = new object();
        private static Timer _gcTimer;

        private static void ScheduleGarbageCollection()
        {
            // Each call replaces the pending timer with a new one-shot 2000 ms timer, so a burst
            // of removals gives one collection. Example: removals at 0 ms and 1500 ms lead to a
            // single collection near 3500 ms.
            lock (_gcTimerLock)
            {
                _gcTimer?.Dispose();
                _gcTimer = new Timer(_ =>
                {
                    // Makes the next collection also compact the large object heap; the setting
                    // applies only once.
                    GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                    GC.Collect(2, GCCollectionMode.Forced, blocking: false, compacting: true);
                },
                null, dueTime: 2000, period: Timeout.Infinite);
            }
        }

        private void PublishFilesListChangedNotification(FileParameters parameters)
        {
            // The two flags are independent, so either, both or neither notification may be sent.
            if (parameters.NeedNotifyFileListChanged)
            {
                _notificationService.SendFilesListChangedNotification();
            }

            if (parameters.NeedNotifyChangedSettings)
            {
                _notificationService.SendProjectChangedNotification();
            }
        }
    }
}
