/*
 * Loads a file through the wrapped loader and wraps each returned entry in a CloudBlFile tagged
 * with the cloud type and cloud file of the current parameters. The parameters start as
 * FileParameters.Default, and one set is shared by all loads, so SetFileParameters has to be
 * called before the loads it should affect.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.FileContainers.Implementations;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
    [Export(typeof(ICloudBlFileLoader))]
    public class CloudBlFileLoader : ICloudBlFileLoader
    {
        private readonly IBlFileLoader _blFileLoader;
        private FileParameters _fileParameters;

        [ImportingConstructor]
        public CloudBlFileLoader(IBlFileLoader blFileLoader)
        {
            _blFileLoader = blFileLoader;
            _fileParameters = FileParameters.Default;
        }

        public void SetFileParameters(FileParameters fileParameters)
        {
            _fileParameters = fileParameters;
        }

        public IBlFileContainer LoadBlFile(string path)
        {
            var container = _blFileLoader.LoadBlFile(path);

            // Select is deferred, so the lambda reads _fileParameters at the moment each entry is
            // projected.
            return new BlFileContainer(container.Entires
                .Select((IBlFile entry) => new CloudBlFile(entry, _fileParameters.CloudType, _fileParameters.CloudFile)));
        }
    }
}
