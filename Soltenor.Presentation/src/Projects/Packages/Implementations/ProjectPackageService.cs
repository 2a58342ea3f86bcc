/*
 * Writes and reads a project as an Open Packaging Conventions package, with one compressed part
 * per part service, keyed by that service's Uri. Saving gathers every service's part concurrently
 * and then recreates the file. Loading walks the services in the factory's order, settings before
 * files and error states, awaiting each one before the next.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.Tasks;
using Soltenor.Presentation.Projects.Packages.Interfaces;

namespace Soltenor.Presentation.Projects.Packages.Implementations
{
    /// <summary>
    /// A project file is a package holding one part per package part service (settings, files, error
    /// states). Saving writes every part; loading hands each service the part under its Uri, in order.
    /// </summary>
    [Export(typeof(IProjectPackageService))]
    internal class ProjectPackageService : IProjectPackageService
    {
        private readonly IPackagePartServiceFactory _partServiceFactory;

        [ImportingConstructor]
        public ProjectPackageService(IPackagePartServiceFactory partServiceFactory)
        {
            _partServiceFactory = partServiceFactory;
        }

        public async Task SaveAsync(string projectPath)
        {
            var parts = await Task.WhenAll(_partServiceFactory.GetParts().Select(x => x.SaveAsync(projectPath)));
            // FileMode.Create overwrites any existing file; because the parts are collected first,
            // a failing part service throws before the old file is touched.
            using (var package = Package.Open(projectPath, FileMode.Create, FileAccess.ReadWrite))
            {
                foreach (var part in parts)
                {
                    var packagePart = package.CreatePart(GetPartUri(part.Uri), part.ContentType, CompressionOption.Normal);
                    using (var stream = packagePart.GetStream(FileMode.Create, FileAccess.Write))
                        stream.Write(part.Data, 0, part.Data.Length);
                }
            }
        }

        public async Task LoadAsync(string projectPath, TaskCriteria criteria)
        {
            using (var package = Package.Open(projectPath, FileMode.Open, FileAccess.Read))
            {
                foreach (var service in _partServiceFactory.GetParts())
                {
                    var uri = GetPartUri(service.Uri);
                    // A missing part is skipped, so a package lacking one part still loads the
                    // others.
                    if (!package.PartExists(uri))
                        continue;
                    using (var stream = package.GetPart(uri).GetStream(FileMode.Open, FileAccess.Read))
                    using (var data = new MemoryStream())
                    {
                        // Each part is copied out whole because the services take a byte array.
                        stream.CopyTo(data);
                        await service.LoadAsync(data.ToArray(), projectPath, criteria);
                    }
                }
            }
        }

        /// <summary>
        /// CreatePartUri turns the relative string into a valid part name, so the same Uri maps to
        /// the same part on save and load.
        /// </summary>
        private static Uri GetPartUri(string uri) => PackUriHelper.CreatePartUri(new Uri(uri, UriKind.Relative));
    }
}
