/*
 * Stores and reads raw grid layout bytes, one file per grid name, inside the grids-layouts data
 * folder. Save, restore and remove all build the path with GetFileName and do their file work
 * under one shared lock, so on a given instance they never overlap. Failures are logged with the
 * file name attached and then swallowed. Callers see no exception: a failed save or remove does
 * nothing, and a failed restore yields null.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof(IGridLayoutSettings))]
    internal class GridLayoutSettings : IGridLayoutSettings
    {
        private const string GridLayoutFileExtension = "grdl";
        private readonly ISystemUtils _systemUtils;
        private readonly IPathsSettings _pathSettings;
        private readonly ILogger _logger;
        /// <summary>
        /// A single lock shared by all three file operations, so a restore cannot read a file while
        /// a save is halfway through writing it.
        /// </summary>
        private readonly object _lockObj = new object();
        [ImportingConstructor]
        public GridLayoutSettings(ISystemUtils systemUtils, IPathsSettings pathSettings, ILogger logger)
        {
            _systemUtils = systemUtils;
            _pathSettings = pathSettings;
            _logger = logger;
        }
        public void SaveLayout(string gridName, byte[] layoutData)
        {
            string fileName = null;

            try
            {
                lock (_lockObj)
                {
                    // The path is built inside the try block, so a failure while resolving the
                    // folder is also caught. If that happens, fileName is still null and the log
                    // shows an empty file name.
                    fileName = GetFileName(gridName);
                    _systemUtils.File.WriteAllBytes(fileName, layoutData);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new Exception("File: " + fileName, ex));
            }
        }
        /// <summary>
        /// Runs the synchronous save on the thread pool. SaveLayout catches its own errors, so the
        /// returned task finishes normally even when the write failed.
        /// </summary>
        public Task SaveLayoutAsync(string gridName, byte[] layoutData)
        {
            return Task.Run(() => {
                SaveLayout(gridName, layoutData);
            });
        }
        /// <summary>
        /// Reads the whole file into memory before returning, so the lock is released and no file
        /// handle stays open. A missing file gives null, the same result as a read error.
        /// </summary>
        public Stream RestoreLayout(string gridName)
        {
            string fileName = null;

            try
            {
                lock (_lockObj)
                {
                    fileName = GetFileName(gridName);
                    return _systemUtils.File.Exists(fileName) ? new MemoryStream(_systemUtils.File.ReadAllBytes(fileName)) : null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new Exception("File: " + fileName, ex));
                return null;
            }
        }
        public void RemoveLayoutData(string gridName)
        {
            string fileName = null;

            try
            {
                lock (_lockObj)
                {
                    fileName = GetFileName(gridName);
                    _systemUtils.File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new Exception("File: " + fileName, ex));
            }
        }
        /// <summary>
        /// For grid name "Main" this gives Main.grdl inside AppDataGridsLayouts. Reading that
        /// property can also create the folder.
        /// </summary>
        private string GetFileName(string gridName)
        {
            var filename = string.Format("{0}.{1}", gridName, GridLayoutFileExtension);
            return _systemUtils.Path.Combine(_pathSettings.AppDataGridsLayouts, filename);
        }
    }
}
