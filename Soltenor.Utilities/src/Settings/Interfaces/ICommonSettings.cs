/*
 * Supplies the configured company and application names.
 */
namespace Soltenor.Utilities.Settings.Interfaces
{
    public interface ICommonSettings
    {
        string CompanyName { get; }
        string ApplicationName { get; }
    }
}
