/*
 * Connects the application to the Crowdin cloud API and is exported through MEF as an
 * ICloudProvider. AuthentificationAsync stores the token and organization and builds the two HTTP
 * clients that every later network call reuses, so it must run first; otherwise _httpClient is
 * still null. Project and file listings page through the API and turn the results into
 * CloudProject and CloudFile objects. Downloads first ask the API to export a file and then fetch
 * it from the returned URL. They save it under CloudFolder/project/language-pair/name.xliff, the
 * same path GetExpectedFilePath builds. HttpRetryHelper wraps listing and downloading but not
 * uploading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Soltenor.CloudIntegration.Results;
using Soltenor.CloudIntegration.Results.Crowdin;
using Soltenor.CloudIntegration.Resources;
using Soltenor.CloudIntegration.Services;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Network;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.Settings.Interfaces;

namespace Soltenor.CloudIntegration.Provider
{
    /// <summary>
    /// Exported under ICloudProvider with CrowdinCloud metadata, the same value the CloudType
    /// property returns.
    /// </summary>
    [ExportMetadata("CloudType", CloudType.CrowdinCloud)]
    [Export(typeof(ICloudProvider))]
    public class CrowdinCloudProvider : ICloudProvider
    {
        /// <summary>
        /// One 30-second timeout shared by the API client and the CDN client.
        /// </summary>
        private static readonly TimeSpan ApiTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Set by AuthentificationAsync; the token becomes the bearer header of _httpClient.
        /// </summary>
        private string _token;
        /// <summary>
        /// The organization domain is put into every API URL, including the GraphQL endpoint.
        /// </summary>
        private string _organization;
        /// <summary>
        /// Authenticated API client; it is thrown away and rebuilt on each authentication so a new
        /// token takes effect.
        /// </summary>
        private HttpClient _httpClient;
        /// <summary>
        /// Download client with no Authorization header. It is created once and kept across
        /// re-authentications.
        /// </summary>
        private HttpClient _cdnHttpClient;

        private readonly ICloudIntegrationPathsSettings _cloudIntegrationPathsSettings;
        private readonly IJsonSerializationService _jsonSerializationService;
        private readonly ILogger _logger;

        [ImportingConstructor]
        public CrowdinCloudProvider(
            ICloudIntegrationPathsSettings cloudIntegrationPathsSettings,
            IJsonSerializationService jsonSerializationService,
            ILogger logger)
        {
            _cloudIntegrationPathsSettings = cloudIntegrationPathsSettings;
            _jsonSerializationService = jsonSerializationService;
            _logger = logger;
        }

        public CloudType CloudType => CloudType.CrowdinCloud;
#pragma warning disable S3962
        public string CloudFolder => _cloudIntegrationPathsSettings.CrowdinFolder;
#pragma warning restore S3962

        /// <summary>
        /// The old API client is disposed before the new one replaces it, so the previous token's
        /// header is dropped with it.
        /// </summary>
        private void InitializeHttpClient()
        {
            _httpClient?.Dispose();
            
            // Requests go through the proxy configured in the operating system, which is
            // authenticated with the current user's default credentials.
            var systemProxy = WebRequest.GetSystemWebProxy();
            systemProxy.Credentials = CredentialCache.DefaultCredentials;
            
            var handler = new HttpClientHandler
            {
                Proxy = systemProxy,
                UseProxy = true,
                UseDefaultCredentials = true
            };
            
            _httpClient = new HttpClient(handler)
            {
                Timeout = ApiTimeout
            };
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);

            // The CDN handler does not set UseDefaultCredentials and no bearer header is added, so
            // the export URLs are requested with no API token.
            if (_cdnHttpClient == null)
            {
                var cdnSystemProxy = WebRequest.GetSystemWebProxy();
                cdnSystemProxy.Credentials = CredentialCache.DefaultCredentials;
                
                var cdnHandler = new HttpClientHandler
                {
                    Proxy = cdnSystemProxy,
                    UseProxy = true
                };
                
                _cdnHttpClient = new HttpClient(cdnHandler)
                {
                    Timeout = ApiTimeout
                };
            }
        }

        /// <summary>
        /// The credentials and clients are replaced before validation, so they stay in place even
        /// if validation fails. A non-success status returns false, but network errors and
        /// cancellation surface as exceptions.
        /// </summary>
        public async Task<bool> AuthentificationAsync(CloudAuthParameter cloudAuthParameter, CancellationToken ct = default)
        {
            _token = cloudAuthParameter.AccountKey;
            _organization = cloudAuthParameter.OrganizationDomain;
            InitializeHttpClient();

            // Validate token by fetching any single project
            var validationUrl = $"{Urls.CrowdinCloud.Projects(_organization)}?limit=1";
            var response = await _httpClient.GetAsync(validationUrl, ct).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        public async Task<IEnumerable<CloudProject>> GetProjectsAsync(CancellationToken ct = default)
        {
            return await GetProjectsAsync(null, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// A null or whitespace filter lists every project over REST; any other text runs a GraphQL
        /// "contains" search. Cancellation is rethrown unchanged. Other failures are wrapped with a
        /// readable message, logged and thrown.
        /// </summary>
        public async Task<IEnumerable<CloudProject>> GetProjectsAsync(string nameFilter, CancellationToken ct = default)
        {
            try
            {
                // Use GraphQL API when name filter is provided
                if (!string.IsNullOrWhiteSpace(nameFilter))
                {
                    return await HttpRetryHelper.ExecuteWithRetryAsync(
                        () => LoadProjectsGraphQLAsync(nameFilter, ct),
                        _logger,
                        "Crowdin.GetProjectsAsync.GraphQL",
                        ct: ct).ConfigureAwait(false);
                }

                return await HttpRetryHelper.ExecuteWithRetryAsync(
                    () => LoadProjectsAsync(ct),
                    _logger,
                    "Crowdin.GetProjectsAsync",
                    ct: ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var e = new Exception($"{Messages.ProjectsFail}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(e);
                throw e;
            }
        }
        /// <summary>
        /// Cursor pagination with 100 projects per page. The loop stops on a page with no edges or
        /// when hasNextPage is false, and otherwise continues from endCursor.
        /// </summary>
        private async Task<IEnumerable<CloudProject>> LoadProjectsGraphQLAsync(string nameFilter, CancellationToken ct)
        {
            var allProjects = new List<CloudProject>();
            string cursor = null;
            
            do
            {
                ct.ThrowIfCancellationRequested();
                
                // GraphQL query with name filter using 'contains' for partial matching
                var afterClause = cursor != null ? $", after: \"{cursor}\"" : "";
                // Braces are doubled because this is an interpolated verbatim string, and {100}
                // interpolates to the page size. The filter escapes backslashes before quotes, so
                // a"b becomes a\"b. Escaping quotes first would double the backslashes it had just
                // added.
                string graphQLQuery = $@"{{
                    viewer {{
                        projects(first: {100}, filter: {{ name: {{ contains: ""{nameFilter.Replace("\\", "\\\\").Replace("\"", "\\\"")}"" }} }}{afterClause}) {{
                            edges {{
                                node {{
                                    id
                                    name
                                    identifier
                                    sourceLanguage {{ id }}
                                    targetLanguages {{ id }}
                                }}
                            }}
                            pageInfo {{
                                hasNextPage
                                endCursor
                            }}
                        }}
                    }}
                }}";
                
                // The query text is sent as the single "query" field of a JSON object.
                var content = new StringContent(
                    _jsonSerializationService.SerializedToString(new {query = graphQLQuery}),
                    Encoding.UTF8,
                    "application/json");

                var graphqlUrl = Urls.CrowdinCloud.GraphQL(_organization);
                var response = await _httpClient.PostAsync(graphqlUrl, content, ct).ConfigureAwait(false);
                // A non-success status throws here, so the whole paging run is handed back to the
                // retry wrapper in GetProjectsAsync.
                response.EnsureSuccessStatusCode();

                var responseContent = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var graphResponse = _jsonSerializationService.Deserialized<CrowdinGraphQLResponse>(responseContent);

                // The null-conditional chain also covers a body without data. In that case the
                // projects gathered on earlier pages are returned.
                if (graphResponse?.Data?.Viewer?.Projects?.Edges == null || graphResponse.Data.Viewer.Projects.Edges.Length == 0)
                    break;

                foreach (var edge in graphResponse.Data.Viewer.Projects.Edges)
                {
                    var proj = edge.Node;
                    // Each GraphQL node maps to a CloudProject. A missing sourceLanguage or
                    // targetLanguages list leaves the property null.
                    var cloudProject = new CloudProject(proj.Id, proj.Identifier, proj.Name)
                    {
                        SourceLanguage = proj.SourceLanguage?.Id,
                        TargetLanguages = proj.TargetLanguages?.Select(l => l.Id).ToArray()
                    };
                    allProjects.Add(cloudProject);
                }

                if (!graphResponse.Data.Viewer.Projects.PageInfo.HasNextPage)
                    break;

                // The next request asks for projects after the last edge of this page.
                cursor = graphResponse.Data.Viewer.Projects.PageInfo.EndCursor;
            }
            while (true);

            return allProjects;
        }
        /// <summary>
        /// Offset pagination with 50 projects per page. With 120 projects it requests offsets 0, 50
        /// and 100, and the third page of 20 ends the loop. With exactly 100 projects the third
        /// request comes back empty and ends it instead.
        /// </summary>
        private async Task<IEnumerable<CloudProject>> LoadProjectsAsync(CancellationToken ct)
        {
            var allProjects = new List<CloudProject>();
            int offset = 0;
            const int limit = 50;

            while (true)
            {
                ct.ThrowIfCancellationRequested();

                var address = $"{Urls.CrowdinCloud.Projects(_organization)}?limit={limit}&offset={offset}";
                var response = await _httpClient.GetAsync(address, ct).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var projectResult = _jsonSerializationService.Deserialized<CrowdinGetProjectsResult>(content);

                if (projectResult.Projects == null || projectResult.Projects.Length == 0)
                    break;

                // The numeric REST id is turned into a string so both listing paths build
                // CloudProject the same way.
                allProjects.AddRange(projectResult.Projects.Select(x =>
                    new CloudProject(x.Data.Id.ToString(), x.Data.Identifier, x.Data.Name)
                    {
                        SourceLanguage = x.Data.SourceLanguage,
                        TargetLanguages = x.Data.TargetLanguages
                    }));

                // If we got fewer results than the limit, we're done
                if (projectResult.Projects.Length < limit)
                    break;

                offset += limit;
            }

            return allProjects;
        }

        /// <summary>
        /// No request is made; the result is always a completed task holding null.
        /// </summary>
        public Task<CloudProject> GetProjectAsync(string projectId, CancellationToken ct = default)
        {
            return Task.FromResult<CloudProject>(null);
        }

        /// <summary>
        /// Unlike the project and download paths, failures here are wrapped with the project id but
        /// not logged.
        /// </summary>
        public async Task<IEnumerable<CloudFile>> GetFilesAsync(CloudProject cloudProject, CancellationToken ct = default)
        {
            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(
                    () => LoadFilesAsync(cloudProject, ct),
                    _logger,
                    "Crowdin.GetFilesAsync",
                    ct: ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception($"{Messages.FileFails}, where project identifier is {cloudProject.ProjectIdentifier.Id}.", ex);
            }
        }
        /// <summary>
        /// Files are paged like projects, 50 per request. Each remote file becomes one CloudFile
        /// per target language of the project, so 3 files and 2 languages give 6 entries. A project
        /// with an empty target-language list yields none.
        /// </summary>
        private async Task<IEnumerable<CloudFile>> LoadFilesAsync(CloudProject cloudProject, CancellationToken ct)
        {
            var baseAddress = Urls.CrowdinCloud.Files(cloudProject.ProjectIdentifier.Id, _organization);
            var allFiles = new List<CloudFile>();
            int offset = 0;
            const int limit = 50;

            while (true)
            {
                ct.ThrowIfCancellationRequested();

                var address = $"{baseAddress}?limit={limit}&offset={offset}";
                var response = await _httpClient.GetAsync(address, ct).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var files = _jsonSerializationService.Deserialized<CrowdinGetFilesResult>(content);

                if (files.Files == null || files.Files.Length == 0)
                    break;

                allFiles.AddRange(files.Files.SelectMany(
                    file => cloudProject.TargetLanguages,
                    (file, lang) => new CloudFile(file.Data.Name, cloudProject.ProjectIdentifier, file.Data.Id.ToString(), lang, cloudProject.SourceLanguage)));

                // If we got fewer results than the limit, we're done
                if (files.Files.Length < limit)
                    break;

                offset += limit;
            }

            return allFiles;
        }

        /// <summary>
        /// The retry wraps both download steps, so a failed CDN fetch also repeats the export
        /// request.
        /// </summary>
        public async Task<string> DownloadFileAsync(CloudFile cloudFile, CancellationToken ct = default)
        {
            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(
                    () => DownloadFileCoreAsync(cloudFile, ct),
                    _logger,
                    "Crowdin.DownloadFileAsync",
                    ct: ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var e = new Exception($"{Messages.DownloadFails}, file name is {cloudFile.Name}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(e);
                throw e;
            }
        }
        private async Task<string> DownloadFileCoreAsync(CloudFile cloudFile, CancellationToken ct)
        {
            // Step 1 is an authenticated export request; step 2 is an unauthenticated fetch of the
            // URL it returns.
            var address = Urls.CrowdinCloud.DownloadTranslation(cloudFile.ProjectIdentifier.Id, _organization);
            var finalFileUrl = string.Empty;

            // Step 1: Create download link (POST request)
            using (var message = new HttpRequestMessage(HttpMethod.Post, address))
            {
                // Exports one file in the xliff format for the CloudFile's target language. The id
                // is parsed back to a number, which works for ids produced by LoadFilesAsync.
                var exportRequest = new CrowdinExportTranslationRequest
                {
                    TargetLanguageId = cloudFile.TargetLang,
                    Format = "xliff",
                    FileIds = new[] { long.Parse(cloudFile.Id) }
                };

                message.Content = new StringContent(
                    _jsonSerializationService.SerializedToString(exportRequest),
                    Encoding.UTF8,
                    "application/json");

                var response = await _httpClient.SendAsync(message, ct).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var downloadResult = _jsonSerializationService.DeserializedString<CrowdinDownloadFileResult>(content);
                // Only the download URL is kept from the export response.
                finalFileUrl = downloadResult.DownloadedFile.Url;
            }

            // Step 2: Download actual file from CDN (no Authorization header needed)
            ct.ThrowIfCancellationRequested();
            
            // The call returns once the headers arrive, and the body is then read by the save
            // helper instead of being buffered by HttpClient first.
            using (var cdnResponse = await _cdnHttpClient.GetAsync(
                finalFileUrl, 
                HttpCompletionOption.ResponseHeadersRead, 
                ct).ConfigureAwait(false))
            {
                cdnResponse.EnsureSuccessStatusCode();

                // The folder name falls back from the project name to the key, then to "Unknown".
                var projectName = cloudFile.ProjectIdentifier?.Name ?? cloudFile.ProjectIdentifier?.Key ?? "Unknown";
                var sanitizedProjectName = SanitizeFolderName(projectName);
                // Hyphens inside language codes become underscores, so the one remaining hyphen
                // separates source from target: en-US and de-DE give en_US-de_DE.
                var langFolderName = $"{cloudFile.SourceLang.Replace('-', '_')}-{cloudFile.TargetLang.Replace('-', '_')}";
                var directoryPath = Path.Combine(CloudFolder, sanitizedProjectName, langFolderName);

                // Creates the project and language folders if they are missing; existing folders
                // are left as they are.
                Directory.CreateDirectory(directoryPath);

                var sanitizedFileName = SanitizeFolderName(cloudFile.Name);
                var filePath = Path.Combine(directoryPath, $"{sanitizedFileName}.xliff");

                await HttpRetryHelper.SaveContentToFileAsync(cdnResponse, filePath, ct).ConfigureAwait(false);
                // The returned path is built the same way as GetExpectedFilePath.
                return filePath;
            }
        }

        /// <summary>
        /// Builds the download path without any network call. It must stay in step with
        /// DownloadFileCoreAsync, or callers will look for files in the wrong place.
        /// </summary>
        public string GetExpectedFilePath(CloudFile cloudFile)
        {
            var projectName = cloudFile.ProjectIdentifier?.Name ?? cloudFile.ProjectIdentifier?.Key ?? "Unknown";
            var sanitizedProjectName = SanitizeFolderName(projectName);
            var langFolderName = $"{cloudFile.SourceLang.Replace('-', '_')}-{cloudFile.TargetLang.Replace('-', '_')}";
            var sanitizedFileName = SanitizeFolderName(cloudFile.Name);
            
            return Path.Combine(Path.Combine(CloudFolder, sanitizedProjectName, langFolderName), $"{sanitizedFileName}.xliff");
        }

        /// <summary>
        /// Uploads in two steps: the raw file goes to Crowdin storage, then that storage id is
        /// attached as the translation of one file and language. There is no retry and no wrapping;
        /// any failure propagates as is.
        /// </summary>
        public async Task UploadFileAsync(CloudFile cloudFile, string filePath, CancellationToken ct = default)
        {
            var storageAddress = Urls.CrowdinCloud.UploadFileToStorage(_organization);

            using (var fileStream = File.OpenRead(filePath))
            using (var message = new HttpRequestMessage())
            {
                message.Method = HttpMethod.Post;
                message.RequestUri = new Uri(storageAddress);
                // The storage file name is the CloudFile name plus .xliff, URL-encoded for use in
                // a header.
                message.Headers.Add("Crowdin-API-FileName", Urls.Encode(cloudFile.Name + ".xliff"));
                // The file stream stays open until both requests finish, because the using blocks
                // enclose the whole method.
                message.Content = new StreamContent(fileStream);

                var response = await _httpClient.SendAsync(message, ct).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var uploadResult = _jsonSerializationService.Deserialized<CrowdinUploadFileToStorageResult>(content);
                // The storage id links the stored upload to the translation request below.
                var storageId = uploadResult.StorageFile.Id;

                // Upload translation for specific target language
                var uploadUrl = Urls.CrowdinCloud.UploadTranslation(cloudFile.ProjectIdentifier.Id, cloudFile.TargetLang, _organization);
                // The file id is parsed back to a number, like in the export request.
                var json = _jsonSerializationService.SerializedToString(new CrowdinUploadTranslation
                {
                    StorageId = storageId,
                    FileId = long.Parse(cloudFile.Id),
                    AllowTargetTranslationToMatchSource = true
                });

                var putResp = await _httpClient.PostAsync(uploadUrl, new StringContent(json, Encoding.UTF8, "application/json"), ct).ConfigureAwait(false);

                // The second step reports failure through the reason phrase instead of
                // EnsureSuccessStatusCode.
                if (!putResp.IsSuccessStatusCode)
                    throw new Exception("\n Error uploading files to Crowdin: " + putResp.ReasonPhrase);
            }
        }

        /// <summary>
        /// Uploading single strings is not offered by this provider and always throws.
        /// </summary>
        public Task<bool> UploadTranslationStringAsync(CloudFile cloudFile, string filePath, string key, string context, string translation, CancellationToken ct = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each character in Path.GetInvalidFileNameChars becomes '_', and the result is trimmed:
        /// "a/b" gives "a_b". Only null or whitespace input becomes "Unknown". A name made only of
        /// invalid characters becomes underscores, and the trim runs after the replacement.
        /// </summary>
        private static string SanitizeFolderName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return "Unknown";

            var invalidChars = Path.GetInvalidFileNameChars();
            var sanitized = new string(name.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());

            return sanitized.Trim();
        }
    }
}
