using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Presentation.Projects.Packages.Interfaces;

namespace Soltenor.Presentation.Projects.Packages.Implementations
{
    /// <summary>
    /// The parts of a project, in loading order: the settings first (file loading reads them), then the
    /// files, then the error states of their errors.
    /// </summary>
    [Export(typeof(IPackagePartServiceFactory))]
    internal class PackagePartServiceFactory : IPackagePartServiceFactory
    {
        private readonly IPackagePartService[] _parts;

        [ImportingConstructor]
        public PackagePartServiceFactory(SettingsPartService settings, FilesPartService files, ErrorStatesPartService errorStates)
        {
            _parts = new IPackagePartService[] { settings, files, errorStates };
        }

        public IEnumerable<IPackagePartService> GetParts() => _parts;
    }
}
