/*
 * Reads and writes entries through a streamer created once per storage. Saving goes through a
 * temporary file next to the target. The streamer reads the current file and writes the new
 * content to the temp file, which then replaces the target. The temp file is deleted afterwards
 * whether or not the save succeeded, and a free-space check runs before it is created.
 */
using System;
using System.IO;
using Pri.LongPath;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Streamers.Interfaces;
using Soltenor.Licenses.Services;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;
using File = Pri.LongPath.File;
using FileInfo = Pri.LongPath.FileInfo;

namespace Soltenor.Core.Data.Files.Storages.Implementations
{
	public abstract class BlFileStorage<TStreamer> :
		BaseBlFileStorage where TStreamer : IBlFileStreamer, new()
	{
		private const double GrowthMargin = 1.2;

		private readonly TStreamer _streamer;

		protected BlFileStorage(
			IFileLockService fileLockService,
			ISystemUtils systemUtils,
			ILicenseService licenseService,
			ILanguageService languageService) :
			base(fileLockService, systemUtils, licenseService, languageService)
		{
			_streamer = new TStreamer();
		}

		protected override IBlFile LoadInternal(string path)
		{
			using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				return _streamer.LoadBlFile(stream, path);
		}

		protected override void SaveInternal(IBlFile file)
		{
			EnsureEnoughFreeSpace(file.FullName);

			// The temp path is the full name with .tmp appended, so report.xlf becomes
			// report.xlf.tmp, and FileMode.Create overwrites any existing file of that name.
			var tempFilePath = file.FullName + ".tmp";

			try
			{
				using (var tempFileStream = File.Open(tempFilePath, FileMode.Create))
				using (var fileStream = File.Open(file.FullName, FileMode.Open, FileAccess.Read))
				{
					// The original file is opened for reading because the streamer receives both
					// the current file and the file model when it writes the temp file.
					_streamer.SaveBlFile(fileStream, file, tempFileStream);
				}

				ReplaceTarget(tempFilePath, file.FullName);
			}
			finally
			{
				try
				{
					// A failed delete is logged and swallowed, so it never replaces the outcome of
					// the save itself.
					_systemUtils.File.Delete(tempFilePath);
				}
				catch (Exception e)
				{
					CrashFileLogger.LogToFile(e, $"{nameof(BlFileStorage<TStreamer>)}.{nameof(Save)}.DeleteTemp");
				}
			}
		}

		/// <summary>
		/// Writing "&lt;file&gt;.tmp" needs roughly the size of the current file
		/// (with a growth margin) up front. If there is not enough free space,
		/// this throws a disk-full exception before anything is written, so the
		/// original file stays intact.
		/// </summary>
		private static void EnsureEnoughFreeSpace(string targetPath)
		{
			// If free space cannot be determined, the check is skipped and the save proceeds.
			if (!DiskSpace.TryGetAvailableFreeSpace(targetPath, out long availableFreeSpace))
				return;

			// For a 1,000,000-byte file, 1,000,000 × 1.2 gives 1,200,000 bytes required; the cast
			// drops any fractional byte.
			long requiredSpace = (long)(new FileInfo(targetPath).Length * GrowthMargin);

			if (availableFreeSpace >= requiredSpace)
				return;

			throw ExceptionExtensions.CreateDiskFullException(
				$"Not enough free space to save \"{targetPath}\": {requiredSpace} bytes required, {availableFreeSpace} available.");
		}

		private void ReplaceTarget(string tempFilePath, string targetPath)
		{
			try
			{
				// First variant
				_systemUtils.File.Replace(tempFilePath, targetPath, null);
			}
			catch (Exception e)
			{
				// Fallback
				CrashFileLogger.LogToFile(e, $"{nameof(BlFileStorage<TStreamer>)}.{nameof(Save)}.Replace, falling back to copy");

				// If Replace throws, the temp file is copied over the target instead.
				_systemUtils.File.Copy(tempFilePath, targetPath, true);
			}
		}
	}
}
