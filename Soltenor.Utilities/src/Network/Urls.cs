/*
 * Builds request addresses as plain strings by concatenating path pieces onto Root. Root is read
 * from configuration on first use and then cached, so assigning Root before any call overrides the
 * configured value. Ids, filters and language codes from callers pass through Encode. An empty
 * region or organization becomes the literal segment "default".
 */
using System;
using System.Configuration;

namespace Soltenor.Utilities.Network
{
    /// <summary>
    /// Every address the program calls, built from one server root: the exe's appSettings key
    /// "ServerUrl" (default http://127.0.0.1:8085/), settable through <see cref="Root"/>.
    /// Paths under it: license/{role}/{operation}, site/, smartcat/{region}/api/integration/v1/,
    /// transifex/api/, crowdin/{organization}/api/v2/, phrase/{region}/.
    /// </summary>
    public static class Urls
    {
        /// <summary>
        /// Used when the configured value is missing or blank.
        /// </summary>
        private const string DefaultRoot = "http://127.0.0.1:8085/";
        /// <summary>
        /// Null until first read or set; once assigned it always ends with a slash.
        /// </summary>
        private static string _root;

        public static string Root
        {
            get
            {
                // Goes through the setter, so the configured value gets the same trimming and
                // slash rule; a missing key gives null and thus the default.
                if (_root == null)
                    Root = ConfigurationManager.AppSettings["ServerUrl"];
                return _root;
            }
            set
            {
                var root = string.IsNullOrWhiteSpace(value) ? DefaultRoot : value.Trim();
                // Example: " x/api " is trimmed to "x/api" and becomes "x/api/", while "x/api/" is
                // kept as it is, so the joined paths never get a double or missing slash.
                _root = root.EndsWith("/", StringComparison.Ordinal) ? root : root + "/";
            }
        }

        /// <summary>
        /// Null becomes an empty string; EscapeDataString percent-encodes reserved characters, so
        /// "a b/c" becomes "a%20b%2Fc" and cannot add path segments.
        /// </summary>
        public static string Encode(string value) => Uri.EscapeDataString(value ?? string.Empty);

        public static class License
        {
            /// <summary>
            /// The role segment is server.ToString() in lower case; a value named Pro would give
            /// license/pro/activate.
            /// </summary>
            private static string Url(ServerType server, string operation) => $"{Root}license/{server.ToString().ToLowerInvariant()}/{operation}";

            public static string ActivateKey(ServerType server) => Url(server, "activate");
            public static string ValidateKey(ServerType server) => Url(server, "validate");
            public static string RevalidateKey(ServerType server) => Url(server, "revalidate");
            /// <summary>
            /// The floating operations carry a slash, which is kept because operation is not
            /// encoded.
            /// </summary>
            public static string AcquireFloatingSlot(ServerType server) => Url(server, "floating/acquire");
            public static string ReleaseFloatingSlot(ServerType server) => Url(server, "floating/release");
            public static string FloatingSlotHeartbeat(ServerType server) => Url(server, "floating/heartbeat");
        }

        public static class Site
        {
            public static string HunspellDictionariesUrl => $"{Root}site/dictionaries/";
        }

        public static class SmartcatCloud
        {
            /// <summary>
            /// The region is encoded after the empty check, so null and "" both give
            /// .../smartcat/default/api/integration/v1/.
            /// </summary>
            private static string Api(string region) => $"{Root}smartcat/{Encode(string.IsNullOrEmpty(region) ? "default" : region)}/api/integration/v1/";

            /// <summary>
            /// The query is added only for a non-empty filter; otherwise the address ends at
            /// project/list.
            /// </summary>
            public static string GetProjectsUrl(string region, string nameFilter) =>
                Api(region) + "project/list" + (string.IsNullOrEmpty(nameFilter) ? "" : "?projectName=" + Encode(nameFilter));
            public static string Project(string projectId, string region) => Api(region) + "project/" + Encode(projectId);
            /// <summary>
            /// GetTask puts the document id into the query of document/export, while the next two
            /// put a task id into the path.
            /// </summary>
            public static string GetTask(string documentId, string region) => Api(region) + "document/export?documentIds=" + Encode(documentId);
            public static string GetTaskStatus(string taskId, string region) => Api(region) + "document/export/" + Encode(taskId) + "/status";
            public static string DownloadFile(string taskId, string region) => Api(region) + "document/export/" + Encode(taskId);
            /// <summary>
            /// Booleans are written in lower case: ("d1", true, false, "") ends in
            /// document/translate?documentId=d1&amp;confirmTranslation=true&amp;overwriteUpdatedSegments=false.
            /// </summary>
            public static string UploadFile(string documentId, bool confirmTranslation, bool overwriteUpdatedSegments, string region) =>
                Api(region) + "document/translate?documentId=" + Encode(documentId) +
                "&confirmTranslation=" + (confirmTranslation ? "true" : "false") +
                "&overwriteUpdatedSegments=" + (overwriteUpdatedSegments ? "true" : "false");
        }

        public static class TransifexCloud
        {
            /// <summary>
            /// No region segment here; every path hangs off projects/{id}.
            /// </summary>
            private static string Api => $"{Root}transifex/api/";

            public static string Project(string projectId) => Api + "projects/" + Encode(projectId);
            public static string Files(string projectId) => Project(projectId) + "/resources";
            public static string FileDetails(string projectId, string fileId) => Files(projectId) + "/" + Encode(fileId);
            public static string DownloadTranslationStringsAsFile(string projectId, string fileId, string lang) =>
                FileDetails(projectId, fileId) + "/translations/" + Encode(lang) + "/file";
            public static string UploadTranslationStrings(string projectId, string fileId, string lang) =>
                FileDetails(projectId, fileId) + "/translations/" + Encode(lang);
            /// <summary>
            /// Builds the same address as DownloadTranslationStringsAsFile;
            /// UploadTranslationStrings differs only by lacking /file.
            /// </summary>
            public static string UploadTranslationFile(string projectId, string fileId, string lang) =>
                FileDetails(projectId, fileId) + "/translations/" + Encode(lang) + "/file";
        }

        public static class MemsourceCloud
        {
            /// <summary>
            /// Same default-segment rule as SmartcatCloud.Api.
            /// </summary>
            private static string Server(string region) => $"{Root}phrase/{Encode(string.IsNullOrEmpty(region) ? "default" : region)}/";

            public static string OAuthToken(string region) => Server(region) + "idm/oauth/token";
            public static string Login(string region) => Server(region) + "web/api2/v1/auth/login";
            public static string WhoAmI(string region) => Server(region) + "web/api2/v1/auth/whoAmI";
            /// <summary>
            /// pageNumber is appended without encoding; name is added only for a non-empty filter.
            /// </summary>
            public static string Projects(int pageNumber, string nameFilter, string region) =>
                Server(region) + "web/api2/v1/projects?pageNumber=" + pageNumber + (string.IsNullOrEmpty(nameFilter) ? "" : "&name=" + Encode(nameFilter));
            /// <summary>
            /// Jobs and the bilingual upload use the v2 path, the other calls v1.
            /// </summary>
            public static string Jobs(string projectUid, int pageNumber, string region) =>
                Server(region) + "web/api2/v2/projects/" + Encode(projectUid) + "/jobs?pageNumber=" + pageNumber;
            public static string BilingualFile(string projectUid, string region) =>
                Server(region) + "web/api2/v1/projects/" + Encode(projectUid) + "/jobs/bilingualFile?format=MXLF";
            public static string UploadBilingualFile(string region) => Server(region) + "web/api2/v2/bilingualFiles";
        }

        public static class CrowdinCloud
        {
            /// <summary>
            /// The organization takes the place of the region segment of the other providers.
            /// </summary>
            private static string Api(string organization) => $"{Root}crowdin/{Encode(string.IsNullOrEmpty(organization) ? "default" : organization)}/api/v2/";

            public static string Projects(string organization) => Api(organization) + "projects";
            public static string GraphQL(string organization) => Api(organization) + "graphql";
            /// <summary>
            /// Project paths extend Projects(organization): ("7", "") ends in
            /// crowdin/default/api/v2/projects/7/files.
            /// </summary>
            public static string Files(string projectId, string organization) => Projects(organization) + "/" + Encode(projectId) + "/files";
            public static string DownloadTranslation(string projectId, string organization) => Projects(organization) + "/" + Encode(projectId) + "/translations/exports";
            /// <summary>
            /// Storage upload sits directly under the API root, outside any project.
            /// </summary>
            public static string UploadFileToStorage(string organization) => Api(organization) + "storages";
            public static string UploadTranslation(string projectId, string targetLanguage, string organization) =>
                Projects(organization) + "/" + Encode(projectId) + "/translations/" + Encode(targetLanguage);
        }
    }
}
