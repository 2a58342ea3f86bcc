/*
 * Groups the separate settings sections behind one object. Each property read resolves its section
 * from the global service locator instead of holding a reference, so callers get whatever the
 * container supplies at that moment. The locator must be set up before any of these properties is
 * touched.
 */
using System.ComponentModel.Composition;
using CommonServiceLocator;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof(IConfigSettings))]
    internal class ConfigSettings : IConfigSettings
    {
        public ICommonSettings Common
        {
            get { return ServiceLocator.Current.GetInstance<ICommonSettings>(); }
        }

        public INotificationSettings Notification
        {
            get { return ServiceLocator.Current.GetInstance<INotificationSettings>(); }
        }

        public IOptionsSettings Options
        {
            get { return ServiceLocator.Current.GetInstance<IOptionsSettings>(); }
        }

        public IPathsSettings Paths
        {
            get { return ServiceLocator.Current.GetInstance<IPathsSettings>(); }
        }

        public IWindowStatesSettings WindowStates
        {
            get { return ServiceLocator.Current.GetInstance<IWindowStatesSettings>(); }
        }
    }
}
