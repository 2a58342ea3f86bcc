/*
 * Registers TTX files with file storage: the base storage receives the injected services and uses
 * TtxFileStreamer, and this class sets only the format description and the .ttx extension.
 */
namespace Soltenor.Data.Formats.Ttx
{
	using System.ComponentModel.Composition;
	using Soltenor.Core.Data.Files.Services.Interfaces;
	using Soltenor.Core.Data.Files.Storages.Implementations;
	using Soltenor.Core.Data.Files.Storages.Interfaces;
	using Soltenor.Data.Resources;
	using Soltenor.Licenses.Services;
	using Soltenor.Utilities.Languages;
	using Soltenor.Utilities.System;

	[Export(typeof(IBlFileStorage))]
	public class TtxFileStorage : BlFileStorage<TtxFileStreamer>
	{
		[ImportingConstructor]
		public TtxFileStorage(IFileLockService fileLockService, ISystemUtils systemUtils, ILicenseService licenseService, ILanguageService languageService)
			: base(fileLockService, systemUtils, licenseService, languageService)
		{
			Description = Files.TtxFormatDescription;
			Extensions = new[] { ".ttx" };
		}
	}
}
