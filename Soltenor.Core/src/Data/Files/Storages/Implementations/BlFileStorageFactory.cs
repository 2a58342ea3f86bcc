/*
 * Maps file paths to storages by their lowercased extension and builds filter strings for the
 * active storages. Every exported storage is imported, and a lookup takes the first storage that
 * lists the extension, which must equal an entry exactly.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Resources;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Data.Files.Storages.Implementations
{
	[Export(typeof(IBlFileStorageFactory))]
	internal class BlFileStorageFactory : IBlFileStorageFactory
	{
		private readonly IBlFileStorage[] _storages;
		private readonly ISystemUtils _systemUtils;

		[ImportingConstructor]
		public BlFileStorageFactory(
			[ImportMany] IBlFileStorage[] storages,
			ISystemUtils systemUtils)
		{
			_storages = storages;
			_systemUtils = systemUtils;
		}

		public IBlFileStorage GetStorage(string path)
		{
			string extension = _systemUtils.Path.GetExtension(path).ToLowerInvariant();

			// Inactive storages are still matched here, while the support check and the format
			// list below consider only active ones.
			return _storages.FirstOrDefault(
				x => x.Extensions.Contains(extension));
		}

		public IEnumerable<string> GetStoragesInfo()
		{
			var storages = GetActiveStorages().ToList();

			// The first entry combines every active extension, so storages with .a and .b give the
			// AllSupportedFormats text followed by |*.a;*.b. One Description|patterns entry per
			// storage comes after it.
			yield return
				$"{UserMessages.AllSupportedFormats}|{storages.SelectMany(x => x.Extensions.Select(e => $"*{e}")).ToDelimitedString(";")}";

			foreach (var info in storages.Select(
				x => $"{x.Description}|{x.Extensions.Select(e => $"*{e}").ToDelimitedString(";")}"))
			{
				yield return info;
			}
		}

		public bool IsFileSupported(string path)
		{
			string extension = _systemUtils.Path.GetExtension(path).ToLowerInvariant();

			return GetActiveStorages().Any(x => x.Extensions.Contains(extension));
		}

		private IEnumerable<IBlFileStorage> GetActiveStorages()
			=> _storages.Where(x => x.IsActive);
	}
}
