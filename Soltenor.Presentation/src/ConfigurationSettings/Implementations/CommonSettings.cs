/*
 * Provides the application-wide settings, mostly by passing each property through to an injected
 * core settings object. It also returns fixed company and application names and keeps a
 * first-launch flag in the local user settings store. While that flag is still set, the
 * constructor calls SafeUpgrade on the store, so upgrading runs before any property is read.
 * Setting IsFirstLaunch saves the store at once, and later launches then skip the upgrade.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.CoreConfigSettings.Interfaces;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Properties;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.ConfigurationSettings.Implementations
{
    [Export(typeof(ICommonSettings))]
    internal class CommonSettings : ICommonSettings
    {
        private readonly ICoreConfigSettings _coreConfigSettings;
        /// <summary>
        /// A constant value that PathsSettings combines with ApplicationName to build the data
        /// folder path. Changing either name changes which folder is searched for and created.
        /// </summary>
        public string CompanyName
        {
            get
            {
                return "Dorvilio";
            }
        }
        public string ApplicationName
        {
            get
            {
                return "Soltenor";
            }
        }
        /// <summary>
        /// This property and the other pass-through properties hold no state here. Reads and writes
        /// go straight to the core settings object, and nothing is saved in this class.
        /// </summary>
        public int TagMode
        {
            get { return _coreConfigSettings.TagMode; }
            set { _coreConfigSettings.TagMode = value; }
        }
        public bool ShowSpaces
        {
            get { return _coreConfigSettings.ShowSpaces; }
            set { _coreConfigSettings.ShowSpaces = value; }
        }
        public bool ShowComments
        {
            get { return _coreConfigSettings.ShowComments; }
            set { _coreConfigSettings.ShowComments = value; }
        }
        /// <summary>
        /// Unlike the pass-through properties, this one lives in the local settings store and is
        /// saved on every set. Clearing it is what stops the constructor's upgrade step on later
        /// runs.
        /// </summary>
        public bool IsFirstLaunch
        {
            get { return Settings.Default.IsFirstLaunch; }
            set
            {
                Settings.Default.IsFirstLaunch = value;
                Settings.Default.SafeSave();
            }
        }
        public string SegmentFontFamily
        {
            get { return _coreConfigSettings.SegmentFontFamily; }
            set { _coreConfigSettings.SegmentFontFamily = value; }
        }
        public double SegmentFontSize
        {
            get { return _coreConfigSettings.SegmentFontSize; }
            set { _coreConfigSettings.SegmentFontSize = value; }
        }
        public bool WrapText
        {
            get { return _coreConfigSettings.WrapText; }
            set { _coreConfigSettings.WrapText = value; }
        }
        [ImportingConstructor]
        public CommonSettings(ICoreConfigSettings coreConfigSettings)
        {
            _coreConfigSettings = coreConfigSettings;
            // The upgrade is tied to the first-launch flag, so it runs on every construction until
            // something sets IsFirstLaunch to false.
            if (Settings.Default.IsFirstLaunch)
            {
                Settings.Default.SafeUpgrade();
            }
        }
    }
}
