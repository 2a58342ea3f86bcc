/*
 * Registers an XLZ archive storage with MEF as an IBlFileStorage. It passes the injected services
 * on to the base class and names XlzFileStreamer as the type that reads and writes these files.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Implementations;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Data.Resources;
using Soltenor.Licenses.Services;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Data.Formats.Xlz
{
    [Export(typeof(IBlFileStorage))]
    public class XlzFileStorage : BlFileStorage<XlzFileStreamer>
    {
        #region Constructors and Destructors

        [ImportingConstructor]
        public XlzFileStorage(IFileLockService fileLockService,
                              ISystemUtils systemUtils,
                              ILicenseService licenseService,
                              ILanguageService languageService)
            : base(fileLockService, systemUtils, licenseService, languageService)
        {
            Description = Files.XlzFormatDescription;
            // Both .xlz and .mqxlz archives are claimed, and the streamer accepts either a .xlf or
            // a .mqxliff entry inside them.
            Extensions = new[] {".xlz", ".mqxlz"};
        }

        #endregion
    }
}
