/*
 * Saves a file through the storage matched to its full name, taking a backup of the existing file
 * first.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
	[Export(typeof(IBlFileSaver))]
	public class BlFileSaver : IBlFileSaver
	{
		private readonly IBlFileStorageFactory _storageFactory;
		private readonly IFileBackupService _fileBackupService;

		[ImportingConstructor]
		public BlFileSaver(
			IBlFileStorageFactory storageFactory,
			IFileBackupService fileBackupService
		) {
			_storageFactory = storageFactory;
			_fileBackupService = fileBackupService;
		}

		public async Task SaveBlFile(IBlFile file)
		{
			var storage = _storageFactory.GetStorage(file.FullName);

			// A name with no matching storage returns without a backup, a save or any error.
			if (storage != null)
			{
		    // The backup runs before the write, so it captures the file as it was before this
		    // save.
		    _fileBackupService.Backup(file.FullName);
				await storage.Save(file);
			}
		}
	}
}
