/*
 * Declares the CloudType values that identify each supported translation cloud, and the
 * ICloudSettings contract for the stored sign-in data of each one.
 */
using System.ComponentModel.Composition;


namespace Soltenor.CloudIntegration
{
    /// <summary>
    /// SmartcatCloudProvider reports SmartcatCloud both from its CloudType property and as its MEF
    /// export metadata, so importers can select a provider by this value.
    /// </summary>
    public enum CloudType
    {
        MemsourceCloud,
        TransifexCloud,
        CrowdinCloud,
        SmartcatCloud
    }
}

namespace Soltenor.CloudIntegration.ConfigurationSettings
{
    public interface ICloudSettings
    {
        string TransifexLogin { get; set; }
        string TransifexPassword { get; set; }
        bool SaveTransifexCredentials { get; set; }
        string MemsourceLogin { get; set; }
        string MemsourcePassword { get; set; }
        string MemsourceApiToken { get; set; }
        bool SaveMemsourceCredentials { get; set; }
        string MemsourceServer { get; set; }
        string CrowdinLogin { get; set; }
        string CrowdinPassword { get; set; }
        string CrowdinOrganization { get; set; }
        bool SaveCrowdinCredentials { get; set; }
        string SmartcatLogin { get; set; }
        string SmartcatPassword { get; set; }
        string SmartcatServer { get; set; }
        bool SaveSmartcatCredentials { get; set; }
    }
}
