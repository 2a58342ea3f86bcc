/*
 * Saves and loads grid settings as XML, one file per grid name in the grids-layouts folder. It
 * uses the same name pattern as the raw-byte layout store, so one grid name maps to the same .grdl
 * file in both. A save serializes into a temporary file first and only then replaces the real
 * file, so a failed serialization leaves the previous layout untouched. Loading treats content
 * that cannot be deserialized as corrupt, deletes the file and returns null. Errors in all public
 * methods are caught and logged.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Extensions;
using Xceed.Wpf.DataGrid.Settings;
using Soltenor.Utilities.System;
using File = Pri.LongPath.File;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof(IReportGridLayoutService))]
    internal class ReportGridLayoutService : IReportGridLayoutService
    {
        private const string GridLayoutFileExtension = "grdl";
        private readonly ISystemUtils _systemUtils;
        private readonly IPathsSettings _pathSettings;
        private readonly ILogger _logger;
        /// <summary>
        /// Held around the whole save sequence and around removal, so two saves cannot interleave
        /// their temp-file and replace steps.
        /// </summary>
        private readonly object _lockObj = new object();

        [ImportingConstructor]
        public ReportGridLayoutService(ISystemUtils systemUtils, IPathsSettings pathSettings, ILogger logger)
        {
            _systemUtils = systemUtils;
            _pathSettings = pathSettings;
            _logger = logger;
        }

        public void SaveLayout(string gridName, SettingsRepository layoutData)
        {
            string fileName = null;
            string tempFileName = null;

            try
            {
                lock (_lockObj)
                {
                    fileName = GetFileName(gridName);
                    // For grid "Main" the temp file is Main.grdl.tmp, next to the target.
                    // FileMode.Create truncates any temp file left over from an earlier run.
                    tempFileName = fileName + ".tmp";
                    
                    // Serialize to temp file with explicit disposal
                    var xmlSerializer = new XmlSerializer(typeof(SettingsRepository));
                    // File here is the long-path file class aliased in the usings, not
                    // System.IO.File.
                    using (var stream = File.Open(tempFileName, FileMode.Create))
                    {
                        xmlSerializer.Serialize(stream, layoutData);
                        stream.Flush(); // Ensure all data is written to disk
                    }
                    
                    // If serialization succeeded, move temp file to final location
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    File.Move(tempFileName, fileName);
                }
            }
            catch (Exception ex)
            {
                // Disk-full failures, as decided by the IsDiskFull extension, go only to the crash
                // file log as information. Every other failure goes to the injected logger, with
                // the file name wrapped around the original exception.
                if (ex.IsDiskFull())
                {
                    CrashFileLogger.LogInfo("Disk full, grid layout not saved: " + fileName);
                }
                else
                {
                    _logger.Error(new Exception("File: " + fileName, ex));
                }
                // Clean up temp file if something went wrong
                try
                {
                    // tempFileName is still null if GetFileName threw, so there is nothing to
                    // remove. Errors during this delete are ignored so that the original failure
                    // stays the one reported.
                    if (tempFileName != null && File.Exists(tempFileName))
                    {
                        File.Delete(tempFileName);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs the save on the thread pool. SaveLayout swallows its own errors, so a failed save
        /// does not fault the returned task.
        /// </summary>
        public Task SaveLayoutAsync(string gridName, SettingsRepository layoutData)
        {
            return Task.Run(() => {
                SaveLayout(gridName, layoutData);
            });
        }

        /// <summary>
        /// Checks existence through the system utilities wrapper but opens the file through the
        /// long-path File class. A missing file returns null without logging anything.
        /// </summary>
        public SettingsRepository LoadLayout(string gridName)
        {
            string fileName = null;

            try
            {
                fileName = GetFileName(gridName);
                
                if (!_systemUtils.File.Exists(fileName))
                {
                    return null;
                }

                using (var stream = File.Open(fileName, FileMode.Open))
                {
                    var serializer = new XmlSerializer(typeof(SettingsRepository));
                    return (SettingsRepository)serializer.Deserialize(stream);
                }
            }
            catch (InvalidOperationException ex)
            {
                // Corrupted layout file - delete it and return null to use defaults
                CrashFileLogger.LogInfo("GridLayout corrupted, removing: " + fileName + ". " + ex.Message);
                // XmlSerializer reports malformed or mismatched content as
                // InvalidOperationException, which is why only this case deletes the file. By the
                // time this handler runs, the using block has already closed the stream, so this
                // method's own handle does not block the delete.
                TryDeleteCorruptedLayout(fileName);
                return null;
            }
            catch (Exception ex)
            {
                _logger.Error(new Exception("File: " + fileName, ex));
                return null;
            }
        }

        /// <summary>
        /// Never throws. A null name or a missing file is skipped, and delete errors go only to the
        /// crash log.
        /// </summary>
        private void TryDeleteCorruptedLayout(string fileName)
        {
            try
            {
                if (fileName != null && File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "ReportGridLayoutService.TryDeleteCorruptedLayout");
            }
        }

        /// <summary>
        /// Checks that the file exists before deleting it under the lock, so removing a layout that
        /// was never saved does nothing and logs nothing.
        /// </summary>
        public void RemoveLayoutData(string gridName)
        {
            string fileName = null;

            try
            {
                lock (_lockObj)
                {
                    fileName = GetFileName(gridName);
                    if (_systemUtils.File.Exists(fileName))
                        _systemUtils.File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(new Exception("File: " + fileName, ex));
            }
        }

        /// <summary>
        /// For grid "Report" this gives Report.grdl under AppDataGridsLayouts. Reading that
        /// property can create the folder.
        /// </summary>
        private string GetFileName(string gridName)
        {
            var filename = string.Format("{0}.{1}", gridName, GridLayoutFileExtension);
            return _systemUtils.Path.Combine(_pathSettings.AppDataGridsLayouts, filename);
        }
    }
}
