/*
 * Registers plain text files as a file storage through the export container. It reuses the generic
 * storage base with a TXT streamer and supplies only the display description and the extension.
 */
namespace Soltenor.Data.Formats.Txt
{
	using Soltenor.Core.Data.Files.Services.Interfaces;
	using Soltenor.Core.Data.Files.Storages.Implementations;
	using Soltenor.Core.Data.Files.Storages.Interfaces;
	using Soltenor.Data.Resources;
	using Soltenor.Licenses.Services;
	using Soltenor.Utilities.Languages;
	using Soltenor.Utilities.System;
	using System.ComponentModel.Composition;

	[Export(typeof(IBlFileStorage))]
	public class TxtFileStorage : BlFileStorage<TxtFileStreamer>
	{
		[ImportingConstructor]
		public TxtFileStorage
		(
			IFileLockService fileLockService,
			ISystemUtils systemUtils,
			ILicenseService licenseService,
			ILanguageService languageService
		) : base(fileLockService, systemUtils, licenseService, languageService)
		{
			Description = Files.TextFileDescription;
			// The extension list holds a single entry, written with its leading dot.
			Extensions = new string[] { ".txt" };
		}
	}
}
