/*
 * Provides the shared load and save flow for file storages, while subclasses decide how one entry
 * is read and written and which entries a path contains. Load turns each entry into either a
 * usable file or an invalid file carrying a status and message, so one bad entry does not stop the
 * rest. Loaded files stay locked through the lock service until Unload, and Save unlocks, writes
 * and locks again. Language licensing is checked per file against the current license
 * restrictions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Xml;
using Pri.LongPath;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.FileContainers.Implementations;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Core.Resources;
using Soltenor.Licenses.Services;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Core.Data.Files.Storages.Implementations
{
	public abstract class BaseBlFileStorage : IBlFileStorage
	{
		protected readonly IFileLockService _fileLockService;
		protected readonly ISystemUtils _systemUtils;
		private readonly ILicenseService _licenseService;
		protected readonly ILanguageService _languageService;

		public virtual string Description { get; protected set; }
		public virtual IEnumerable<string> Extensions { get; protected set; }
		public virtual bool IsActive { get; protected set; }

		protected BaseBlFileStorage(
			IFileLockService fileLockService,
			ISystemUtils systemUtils,
			ILicenseService licenseService,
			ILanguageService languageService)
		{
			_fileLockService = fileLockService;
			_systemUtils = systemUtils;
			_licenseService = licenseService;
			_languageService = languageService;

			// Storages start active, and the factory leaves inactive ones out of format lists and
			// support checks.
			IsActive = true;
		}

		public IBlFileContainer Load(string path)
		{
			List<IBlFile> files = new List<IBlFile>();

			foreach (string containerEntry in GetContainerEntries(path))
			{
				try
				{
					IBlFile file = LoadInternal(containerEntry);

					// The lock is taken before the license check, which is why an unlicensed file
					// is unloaded again to release it.
					_fileLockService.Lock(containerEntry);

					if (!IsFileLanguagesLicensed(file))
					{
						List<string> grantedLanguages = GetGrantedLanguages();
						string message = $"{BlFileLoadStatusMessages.UnlicensedLanguages}{Environment.NewLine}{BlFileLoadStatusMessages.GrantedLanguages} {grantedLanguages.ToDelimitedString(", ")}";

						Unload(file);
						files.Add(new InvalidBlFile(file.Languages, containerEntry, BlFileLoadStatus.Unlicensed, message));

						continue;
					}

					// An entry marked read-only on disk is wrapped so callers see it as read-only;
					// otherwise the loaded file is added as is.
					files.Add(
						_systemUtils.File.GetAttributes(containerEntry).HasFlag(FileAttributes.ReadOnly)
							? new ReadOnlyBlFile(file)
							: (IBlFile)file);
				}
				catch (PathTooLongException e)
				{
					files.Add(new InvalidBlFile(containerEntry, BlFileLoadStatus.PathTooLong, e.Message));
				}
				catch (IOException)
				{
					// Any IOException is reported as a lock conflict, listing the processes that
					// the system utilities report for the container path.
					List<string> locked = _systemUtils.Process.GetLocked(path);
					string message = $"{BlFileLoadStatusMessages.LockedFile}{Environment.NewLine} {string.Join(Environment.NewLine, locked)}";

					files.Add(new InvalidBlFile(containerEntry, BlFileLoadStatus.Locked, message));
				}
				catch (UnauthorizedAccessException e)
				{
					files.Add(new InvalidBlFile(containerEntry, BlFileLoadStatus.AccessDenied, e.Message));
				}
				catch (SecurityException e)
				{
					files.Add(new InvalidBlFile(containerEntry, BlFileLoadStatus.AccessDenied, e.Message));
				}
				catch (OutOfMemoryException e)
				{
					files.Add(new InvalidBlFile(containerEntry, BlFileLoadStatus.OutOfMemory, e.Message));
				}
				catch (XmlException e)
				{
					files.Add(new InvalidBlFile(containerEntry, BlFileLoadStatus.InvalidXml, e.Message));
				}
				catch (Exception e)
				{
					files.Add(new InvalidBlFile(containerEntry, BlFileLoadStatus.Failed, e.Message));
				}
			}

			return new BlFileContainer(files);
		}

		public virtual void Unload(IBlFile file)
			=> _fileLockService.Unlock(file.FullName);

		public virtual async Task Save(IBlFile file)
		{
			if (!file.IsModified)
				return;

			// Unmodified files return before any lock change. The lock is released for the write
			// and taken again in finally, so the file ends up locked whether SaveInternal or
			// UpdateSaved succeeds or throws.
			_fileLockService.Unlock(file.FullName);

			try
			{
				SaveInternal(file);

				await file.UpdateSaved();
			}
			finally
			{
				_fileLockService.Lock(file.FullName);
			}
		}

		/// <summary>
		/// By default a path is a single entry; overriding storages can split one container into
		/// several entries, each loaded and locked separately.
		/// </summary>
		protected virtual List<string> GetContainerEntries(string containerPath)
			=> new List<string> { containerPath };

		private bool IsFileLanguagesLicensed(IBlFile file)
		{
			var restriction = _licenseService.GetInfo().Restrictions;

			// Both the source and the target language must be available, and missing either one
			// marks the file unlicensed.
			return restriction.IsLanguageAvailable(file.Languages.Source) &&
				   restriction.IsLanguageAvailable(file.Languages.Target);
		}

		private List<string> GetGrantedLanguages()
			=> _licenseService.GetInfo().Restrictions.GrantedLanguages
				.Select(x => x.LocalizedName)
				.ToList();

		protected abstract IBlFile LoadInternal(string path);
		protected abstract void SaveInternal(IBlFile file);
	}
}
