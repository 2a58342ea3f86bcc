/*
 * Maps a CloudType to an ICloudProvider through a single Create method.
 */
namespace Soltenor.CloudIntegration.Provider
{
    public interface ICloudProviderFactory
    {
        ICloudProvider Create(CloudType cloudType);
    }
}
