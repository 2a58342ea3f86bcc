/*
 * Stores and reads back each cloud platform's sign-in values through ICloudSettings, with one
 * group of settings per platform. SaveCredentials copies only the fields that platform uses and
 * turns on its save flag. GetCredentials rebuilds a new CloudAuthParameter from the same settings
 * each time it is called.
 */
using System.ComponentModel.Composition;
using Soltenor.CloudIntegration.ConfigurationSettings;

namespace Soltenor.CloudIntegration.Services.Implementations
{
    /// <summary>
    /// Keeps each platform's credentials in the cloud settings; an unknown platform gets empty credentials.
    /// </summary>
    [Export(typeof(ICloudCredentialsService))]
    public class CloudCredentialsService : ICloudCredentialsService
    {
        private readonly ICloudSettings _settings;

        [ImportingConstructor]
        public CloudCredentialsService(ICloudSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Fields not listed for a platform are dropped. For example, PreferApiTokenAuth is never
        /// stored. A platform without a case writes nothing and does not throw. A null
        /// authParameter throws for every listed platform.
        /// </summary>
        public void SaveCredentials(CloudType cloudType, CloudAuthParameter authParameter)
        {
            switch (cloudType)
            {
                case CloudType.TransifexCloud:
                    _settings.TransifexLogin = authParameter.UserName;
                    _settings.TransifexPassword = authParameter.Password;
                    _settings.SaveTransifexCredentials = true;
                    break;
                case CloudType.MemsourceCloud:
                    _settings.MemsourceLogin = authParameter.UserName;
                    _settings.MemsourcePassword = authParameter.Password;
                    _settings.MemsourceApiToken = authParameter.ApiToken;
                    _settings.MemsourceServer = authParameter.Server;
                    // Each save sets the flag to true, and nothing in this class ever sets it back
                    // to false.
                    _settings.SaveMemsourceCredentials = true;
                    break;
                case CloudType.CrowdinCloud:
                    _settings.CrowdinLogin = authParameter.UserName;
                    // Crowdin's AccountKey is kept in the CrowdinPassword setting, and
                    // GetCredentials reads it back into AccountKey. The Password field is not
                    // stored for Crowdin.
                    _settings.CrowdinPassword = authParameter.AccountKey;
                    _settings.CrowdinOrganization = authParameter.OrganizationDomain;
                    _settings.SaveCrowdinCredentials = true;
                    break;
                case CloudType.SmartcatCloud:
                    _settings.SmartcatLogin = authParameter.UserName;
                    _settings.SmartcatPassword = authParameter.Password;
                    _settings.SmartcatServer = authParameter.Server;
                    _settings.SaveSmartcatCredentials = true;
                    break;
            }
        }

        /// <summary>
        /// The returned object always has PreferApiTokenAuth false. With only these values,
        /// MemsourceCloudProvider.AuthentificationAsync therefore signs in with user name and
        /// password, even when a token is stored, unless the caller sets the flag.
        /// </summary>
        public CloudAuthParameter GetCredentials(CloudType cloudType)
        {
            switch (cloudType)
            {
                case CloudType.TransifexCloud:
                    return new CloudAuthParameter { UserName = _settings.TransifexLogin, Password = _settings.TransifexPassword };
                case CloudType.MemsourceCloud:
                    return new CloudAuthParameter { UserName = _settings.MemsourceLogin, Password = _settings.MemsourcePassword, ApiToken = _settings.MemsourceApiToken, Server = _settings.MemsourceServer };
                case CloudType.CrowdinCloud:
                    return new CloudAuthParameter { UserName = _settings.CrowdinLogin, AccountKey = _settings.CrowdinPassword, OrganizationDomain = _settings.CrowdinOrganization };
                case CloudType.SmartcatCloud:
                    return new CloudAuthParameter { UserName = _settings.SmartcatLogin, Password = _settings.SmartcatPassword, Server = _settings.SmartcatServer };
                default:
                    return new CloudAuthParameter();
            }
        }
    }
}
