/*
 * Supplies fixed company and application names through MEF as ICommonSettings. The application
 * name also becomes the per-user folder name in CloudIntegrationPathsSettings.
 */
using System.ComponentModel.Composition;
using Soltenor.Utilities.Settings.Interfaces;

namespace Soltenor.Utilities.Settings.Implementations
{
    [Export(typeof(ICommonSettings))]
    public class CommonSettings : ICommonSettings
    {
        public string CompanyName => "Dorvilio Group inc";

        public string ApplicationName => "Soltenor";
    }
}
