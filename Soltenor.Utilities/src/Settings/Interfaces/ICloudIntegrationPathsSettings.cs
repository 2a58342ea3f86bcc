/*
 * Exposes the documents folder and one folder path for each cloud integration.
 */
namespace Soltenor.Utilities.Settings.Interfaces
{
    public interface ICloudIntegrationPathsSettings
    {
        string MyDocuments { get; }
        string MemsourceFolder { get; }
        string TransifexFolder { get; }
        string CrowdinFolder { get; }
        string SmartcatFolder { get; }
    }
}
