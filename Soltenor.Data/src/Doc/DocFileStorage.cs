/*
 * Registers a storage for Word and RTF documents as an IBlFileStorage export, so composition can
 * discover it. It passes its injected services to the generic base, which is typed by
 * DocFileStreamerContainer.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Implementations;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Data.Resources;
using Soltenor.Licenses.Services;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Data.Formats.Doc
{
    [Export(typeof(IBlFileStorage))]
    public class DocFileStorage : BlFileStorage<DocFileStreamerContainer>
    {
        [ImportingConstructor]
        public DocFileStorage(IFileLockService fileLockService, ISystemUtils systemUtils, ILicenseService licenseService, ILanguageService languageService) : base(fileLockService, systemUtils, licenseService, languageService)
        {
            Description = Files.MsWordFormatDescription;
            // Matches .doc, .docx and .rtf files, with a leading dot and in lowercase.
            Extensions = new[] { ".doc", ".docx", ".rtf" };
        }
    }
}
