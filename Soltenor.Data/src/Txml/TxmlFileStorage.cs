/*
 * Registers TXML files with file storage: the base storage receives the injected services and uses
 * TxmlFileStreamer, and this class sets only the format description and the .txml extension.
 */
namespace Soltenor.Data.Formats.Txml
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
	public class TxmlFileStorage : BlFileStorage<TxmlFileStreamer>
	{
		[ImportingConstructor]
		public TxmlFileStorage(IFileLockService fileLockService, ISystemUtils systemUtils, ILicenseService licenseService, ILanguageService languageService)
			: base(fileLockService, systemUtils, licenseService, languageService)
		{
			Description = Files.TxmlFormatDescription;
			Extensions = new[] { ".txml" };
		}
	}
}
