/*
 * Resolves per-user working folders for the cloud integrations. MyDocuments takes the first
 * non-empty base from the Personal folder, then LocalApplicationData, then the temp path, and
 * appends the application name from ICommonSettings. It tries to create that folder and caches the
 * result for the instance. Each integration property then combines MyDocuments with its own fixed
 * subfolder name and tries to create that folder on every read. Access and IO errors during
 * creation are ignored, so callers can receive a path that does not exist.
 */
using System;
using System.ComponentModel.Composition;
using Pri.LongPath;
using Soltenor.Utilities.Settings.Interfaces;
using Soltenor.Utilities.System;
using Directory = Pri.LongPath.Directory;

namespace Soltenor.Utilities.Settings
{
    [Export(typeof(ICloudIntegrationPathsSettings))]
    public class CloudIntegrationPathsSettings : ICloudIntegrationPathsSettings
    {
		private readonly ISystemUtils _systemUtils;
        private readonly ICommonSettings _commonSettings;
        /// <summary>
        /// Null until MyDocuments is first read. It then holds the resolved path, so later reads
        /// skip the fallback chain and the directory check.
        /// </summary>
        private string _resolvedMyDocuments;

        [ImportingConstructor]
        public CloudIntegrationPathsSettings(ISystemUtils systemUtils, ICommonSettings commonSettings)
        {
			_systemUtils = systemUtils;
            _commonSettings = commonSettings;
        }

        /// <summary>
        /// Caché path for the current user
        /// </summary>
        public string MyDocuments =>
            _resolvedMyDocuments ?? (_resolvedMyDocuments = ResolveMyDocumentsPath());

        /// <summary>
        /// Called only through MyDocuments. If Personal resolves to an empty string,
        /// LocalApplicationData is tried next. The temp path is used only when both are empty.
        /// </summary>
        private string ResolveMyDocumentsPath()
        {
            var baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrEmpty(baseFolder))
                baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(baseFolder))
                baseFolder = global::System.IO.Path.GetTempPath();

            var appFolder = _systemUtils.Path.Combine(baseFolder, _commonSettings.ApplicationName);

            try
            {
                // Uses the long-path Directory directly, while the integration folders go through
                // _systemUtils.Directory. An UnauthorizedAccessException or IOException is
                // ignored, and the path is returned either way.
                if (!Directory.Exists(appFolder))
                    Directory.CreateDirectory(appFolder);
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (global::System.IO.IOException)
            {
            }

            return appFolder;
        }

        /// <summary>
        /// Reading this property can create folders. It resolves MyDocuments first, which creates
        /// the application folder on the first read, and then creates its own subfolder if that is
        /// absent. The three properties below repeat this pattern with other subfolder names.
        /// </summary>
        public string MemsourceFolder
        {
            get
            {
                var memsourcePath = _systemUtils.Path.Combine(MyDocuments, "Phrase");
                try
                {
                    if (!_systemUtils.Directory.Exists(memsourcePath))
                    {
                        _systemUtils.Directory.Create(memsourcePath);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (global::System.IO.IOException)
                {
                }

                return memsourcePath;
            }
        }

        public string TransifexFolder
        {
            get
            {
                var transifexPath = _systemUtils.Path.Combine(MyDocuments, "Transifex");
                try
                {
                    if (!_systemUtils.Directory.Exists(transifexPath))
                    {
                        _systemUtils.Directory.Create(transifexPath);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (global::System.IO.IOException)
                {
                }

                return transifexPath;
            }
        }

        public string CrowdinFolder
        {
            get
            {
                var crowdinPath = _systemUtils.Path.Combine(MyDocuments, "Crowdin");
                try
                {
                    if (!_systemUtils.Directory.Exists(crowdinPath))
                    {
                        _systemUtils.Directory.Create(crowdinPath);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (global::System.IO.IOException)
                {
                }

                return crowdinPath;
            }
        }

        public string SmartcatFolder
        {
            get
            {
                var smartcatPath = _systemUtils.Path.Combine(MyDocuments, "Smartcat");
                try
                {
                    if (!_systemUtils.Directory.Exists(smartcatPath))
                    {
                        _systemUtils.Directory.Create(smartcatPath);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (global::System.IO.IOException)
                {
                }

                return smartcatPath;
            }
        }
	}
}
