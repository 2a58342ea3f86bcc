/*
 * Supplies the package part services that make up a project package.
 */
using System.Collections.Generic;

namespace Soltenor.Presentation.Projects.Packages.Interfaces
{
    public interface IPackagePartServiceFactory
    {
        IEnumerable<IPackagePartService> GetParts();
    }
}
