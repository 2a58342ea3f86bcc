/*
 * Holds a sequence of IBlFile entries in Entires and can Join further containers given as a
 * sequence.
 */
using System.Collections.Generic;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Data.Files.FileContainers.Interfaces
{
    public interface IBlFileContainer
    {
        IEnumerable<IBlFile> Entires { get; }
        void Join(IEnumerable<IBlFileContainer> containers);
    }
}
