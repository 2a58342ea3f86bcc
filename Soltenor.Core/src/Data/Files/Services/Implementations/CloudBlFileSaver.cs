/*
 * Saves a file through the wrapped saver and then, for a CloudBlFile only, pushes it to the
 * provider made for its cloud type. The upload starts only after the local save completes, so a
 * local save that throws also stops the upload. Any other file type is saved locally only.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Soltenor.CloudIntegration;
using Soltenor.CloudIntegration.Provider;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;

namespace Soltenor.Core.Data.Files.Services.Implementations
{
    [Export(typeof(ICloudBlFileSaver))]
    public class CloudBlFileSaver : ICloudBlFileSaver
    {
        private readonly IBlFileSaver _blFileSaver;
        private readonly ICloudProviderFactory _cloudProviderFactory;

        [ImportingConstructor]
        public CloudBlFileSaver(IBlFileSaver blFileSaver, ICloudProviderFactory cloudProviderFactory)
        {
            _blFileSaver = blFileSaver;
            _cloudProviderFactory = cloudProviderFactory;
        }

        public async Task SaveBlFile(IBlFile file)
        {
            await _blFileSaver.SaveBlFile(file);

            if (file is CloudBlFile cloudBlFile)
            {
                // A new provider is created for every save.
                var provider = _cloudProviderFactory.Create(cloudBlFile.CloudType);
                // For Transifex, each unit's original target text is uploaded as a separate string,
                // one request after another; other cloud types upload the whole file.
                if (cloudBlFile.CloudType == CloudType.TransifexCloud)
                {
                    foreach (var unit in cloudBlFile.TranslationUnits)
                    {
                        // Uploads run one at a time, and a failed request ends the loop, leaving
                        // the remaining units not uploaded. ConfigureAwait(false) lets later
                        // iterations continue on a pool thread.
                        await provider.UploadTranslationStringAsync(
                            cloudBlFile.CloudFile, 
                            cloudBlFile.FullName, 
                            unit.Key, unit.Context, 
                            unit.Target.Views.Original.Text)
                            .ConfigureAwait(false);
                    }
                }
                else
                {
                    await provider.UploadFileAsync(cloudBlFile.CloudFile, cloudBlFile.FullName);
                }
            }
        }
    }
}
