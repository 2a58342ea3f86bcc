/*
 * Declares saving and reading a CloudAuthParameter per CloudType, the parameter type that
 * AuthentificationAsync takes.
 */
namespace Soltenor.CloudIntegration.Services
{
    public interface ICloudCredentialsService
    {
        void SaveCredentials(CloudType cloudType, CloudAuthParameter authParameter);

        CloudAuthParameter GetCredentials(CloudType cloudType);
    }
}
