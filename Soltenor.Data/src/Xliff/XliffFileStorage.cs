/*
 * Registers the XLIFF format among the exported file storages. The constructor hands the injected
 * services to the generic base storage, which is typed on XliffBlFileStreamer for reading and
 * writing, and sets the format's description and file extensions.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Implementations;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Data.Formats.Xliff.Default;
using Soltenor.Data.Resources;
using Soltenor.Licenses.Services;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Data.Formats.Xliff
{
    /// <summary>
    /// XLIFF 1.1/1.2 files and their dialects; the parser for a dialect is chosen from the content.
    /// </summary>
    [Export(typeof(IBlFileStorage))]
    public class XliffFileStorage : BlFileStorage<XliffBlFileStreamer>
    {
        [ImportingConstructor]
        public XliffFileStorage(IFileLockService fileLockService, ISystemUtils systemUtils, ILicenseService licenseService, ILanguageService languageService)
            : base(fileLockService, systemUtils, licenseService, languageService)
        {
            Description = Files.XliffFormatDescription;
            // The dialect extensions are listed beside plain .xlf and .xliff, so one storage
            // covers them all.
            Extensions = new[] { ".xlf", ".xliff", ".sdlxliff", ".mqxliff", ".mxliff", ".txlf" };
        }
    }
}
