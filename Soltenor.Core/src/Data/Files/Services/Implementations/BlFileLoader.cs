/*
 * Turns a path into a file container by checking conditions in order. A path that does not exist
 * yields a boxed invalid file with Missing status. A path whose extension matches no storage
 * yields one with Unsupported status. Otherwise the storage chosen by the factory loads the path
 * and returns its own container.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.FileContainers.Implementations;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Resources;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
	[Export(typeof(IBlFileLoader))]
	internal class BlFileLoader : IBlFileLoader
	{
		private readonly IFile _file;
		private readonly IBlFileStorageFactory _storageFactory;

		[ImportingConstructor]
		public BlFileLoader(IFile file, IBlFileStorageFactory storageFactory)
		{
			_file = file;
			_storageFactory = storageFactory;
		}

		public IBlFileContainer LoadBlFile(string path)
		{
			if (!_file.Exists(path))
				return BlFileContainer.Box(new InvalidBlFile(path, BlFileLoadStatus.Missing, BlFileLoadStatusMessages.FileIsNotExist));

			IBlFileStorage storage = _storageFactory.GetStorage(path);
			if (storage == null)
				return BlFileContainer.Box(new InvalidBlFile(path, BlFileLoadStatus.Unsupported, BlFileLoadStatusMessages.FileFormatIsNotSupported));

			return storage.Load(path);
		}
	}
}
