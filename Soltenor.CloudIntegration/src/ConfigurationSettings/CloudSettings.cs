/*
 * Stores the per-user cloud sign-in settings behind ICloudSettings by reading and writing the
 * shared Properties.Settings.Default instance directly, with no local copy. Each getter returns
 * the current stored value. Each setter writes the value and then calls SafeSave from
 * Soltenor.Utilities.Extensions, so every single assignment is persisted on its own. The class is
 * exported to MEF as ICloudSettings, so consumers get it through the container and see only the
 * interface.
 */
using Soltenor.Utilities.Extensions;
using System.ComponentModel.Composition;

namespace Soltenor.CloudIntegration.ConfigurationSettings
{
    /// <summary>
    /// Having no access modifier, the class is internal and is reached only through this export.
    /// Every instance reads the same static settings store, so two imported instances always see
    /// the same values.
    /// </summary>
    [Export(typeof(ICloudSettings))]
    class CloudSettings : ICloudSettings
    {
        /// <summary>
        /// Until a value has been saved, strings read as empty and the Save…Credentials flags read
        /// as false, as declared on the settings properties.
        /// </summary>
        public string TransifexLogin
        {
            get => Properties.Settings.Default.TransifexLogin;
            // Setting several properties in a row triggers one SafeSave per assignment, because
            // there is no batch save.
            set
            {
                Properties.Settings.Default.TransifexLogin = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string TransifexPassword
        {
            get => Properties.Settings.Default.TransifexPassword;
            set
            {
                Properties.Settings.Default.TransifexPassword = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        /// <summary>
        /// The flag is stored and saved like the other values, and this class does not read it
        /// itself.
        /// </summary>
        public bool SaveTransifexCredentials
        {
            get => Properties.Settings.Default.SaveTransifexCredentials;
            set
            {
                Properties.Settings.Default.SaveTransifexCredentials = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string MemsourceLogin
        {
            get => Properties.Settings.Default.MemsourceLogin;
            set
            {
                Properties.Settings.Default.MemsourceLogin = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string MemsourcePassword
        {
            get => Properties.Settings.Default.MemsourcePassword;
            set
            {
                Properties.Settings.Default.MemsourcePassword = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string MemsourceApiToken
        {
            get => Properties.Settings.Default.MemsourceApiToken;
            set
            {
                Properties.Settings.Default.MemsourceApiToken = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        /// <summary>
        /// Server values for Memsource and Smartcat are plain strings with an empty default, and
        /// are stored without validation or normalization.
        /// </summary>
        public string MemsourceServer
        {
            get => Properties.Settings.Default.MemsourceServer;
            set
            {
                Properties.Settings.Default.MemsourceServer = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public bool SaveMemsourceCredentials
        {
            get => Properties.Settings.Default.SaveMemsourceCredentials;
            set
            {
                Properties.Settings.Default.SaveMemsourceCredentials = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string CrowdinLogin
        {
            get => Properties.Settings.Default.CrowdinLogin;
            set
            {
                Properties.Settings.Default.CrowdinLogin = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        /// <summary>
        /// The interface name says password, but the value is read from and written to the
        /// CrowdinAccountKey setting. Anything that inspects the stored settings must look under
        /// that key.
        /// </summary>
        public string CrowdinPassword
        {
            get => Properties.Settings.Default.CrowdinAccountKey;
            set
            {
                Properties.Settings.Default.CrowdinAccountKey = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string CrowdinOrganization
        {
            get => Properties.Settings.Default.CrowdinOrganization;
            set
            {
                Properties.Settings.Default.CrowdinOrganization = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public bool SaveCrowdinCredentials
        {
            get => Properties.Settings.Default.SaveCrowdinCredentials;
            set
            {
                Properties.Settings.Default.SaveCrowdinCredentials = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string SmartcatLogin
        {
            get => Properties.Settings.Default.SmartcatLogin;
            set
            {
                Properties.Settings.Default.SmartcatLogin = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string SmartcatPassword
        {
            get => Properties.Settings.Default.SmartcatPassword;
            set
            {
                Properties.Settings.Default.SmartcatPassword = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public string SmartcatServer
        {
            get => Properties.Settings.Default.SmartcatServer;
            set
            {
                Properties.Settings.Default.SmartcatServer = value;
                Properties.Settings.Default.SafeSave();
            }
        }

        public bool SaveSmartcatCredentials
        {
            get => Properties.Settings.Default.SaveSmartcatCredentials;
            set
            {
                Properties.Settings.Default.SaveSmartcatCredentials = value;
                Properties.Settings.Default.SafeSave();
            }
        }
    }
}
