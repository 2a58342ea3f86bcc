/*
 * Exposes only a CloudType, so implementations can be tagged by cloud kind.
 */
namespace Soltenor.CloudIntegration.Provider.Interfaces
{
    public interface ICloudProviderMetadata
    {
        CloudType CloudType { get; }
    }
}
