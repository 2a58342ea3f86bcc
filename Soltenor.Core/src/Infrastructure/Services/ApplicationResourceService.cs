/*
 * Opens two embedded WPF resources by relative pack URI: a startup profile from the Presentation
 * assembly and culture settings from this assembly. It is exported to MEF as
 * IApplicationResourceService, and each method yields null when GetResourceStream returns no
 * resource info.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;

namespace Soltenor.Core.Infrastructure.Services
{
    [Export(typeof(IApplicationResourceService))]
    internal class ApplicationResourceService : IApplicationResourceService
    {
        public Stream GetStartupProfile()
        {
            var resource = Application.GetResourceStream(new Uri("/Presentation;Component/Profiles/startup.vprofile", UriKind.Relative));

            return resource?.Stream;
        }       

        public Stream GetCultureSettings()
        {
            var resource = Application.GetResourceStream(new Uri("/Soltenor.Core;Component/AppSettings/CultureSettings.vprofile", UriKind.Relative));

            return resource?.Stream;
        }
    }
}
