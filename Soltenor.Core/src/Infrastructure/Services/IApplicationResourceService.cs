/*
 * Opens two application resources, the startup profile and the culture settings, as streams.
 */
using System.IO;

namespace Soltenor.Core.Infrastructure.Services
{
    public interface IApplicationResourceService
    {
        Stream GetStartupProfile();
        Stream GetCultureSettings();
    }
}
