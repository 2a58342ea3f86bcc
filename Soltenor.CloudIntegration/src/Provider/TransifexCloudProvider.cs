/*
 * Connects the application to Transifex over HTTP, exported through MEF as the provider for its
 * cloud type. AuthentificationAsync stores the credentials and builds the shared `_httpClient`
 * with a Basic authorization header, so it must run before any other network call, or
 * `_httpClient` is null. Project, file-list and download calls go through HttpRetryHelper and turn
 * failures into logged, wrapped exceptions. Downloads write translation strings to a spreadsheet
 * in a sanitized Project/Source-Target folder, the same path GetExpectedFilePath computes. Uploads
 * send either one hashed string or a whole file, without the retry wrapper.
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
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Soltenor.CloudIntegration.Results;
using Soltenor.CloudIntegration.Results.Transifex;
using Soltenor.CloudIntegration.Services;
using Soltenor.CloudIntegration.Services.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.Settings.Interfaces;
using Soltenor.Utilities.Network;

namespace Soltenor.CloudIntegration.Provider
{
    using Resources = Soltenor.CloudIntegration.Resources.Messages;

    /// <summary>
    /// MEF consumers can select this implementation of ICloudProvider by the CloudType metadata
    /// value without creating it first.
    /// </summary>
    [ExportMetadata("CloudType", CloudType.TransifexCloud)]
    [Export(typeof(ICloudProvider))]
    public class TransifexCloudProvider : ICloudProvider
    {
        /// <summary>
        /// Applied as HttpClient.Timeout, so each request, including a retried attempt, is
        /// abandoned after 30 seconds.
        /// </summary>
        private static readonly TimeSpan ApiTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Credentials are kept so InitializeHttpClient can rebuild the authorization header
        /// whenever authentication runs again.
        /// </summary>
        private string _userName;
        private string _password;
        /// <summary>
        /// Null until AuthentificationAsync runs; every request method uses it directly.
        /// </summary>
        private HttpClient _httpClient;

        private readonly ICloudIntegrationPathsSettings _cloudIntegrationPathsSettings;

        private readonly IJsonSerializationService _jsonSerializationService;

        private readonly IXlsSaver _xlsSaver;

        private readonly ILogger _logger;

        [ImportingConstructor]
        public TransifexCloudProvider(
            ICloudIntegrationPathsSettings cloudIntegrationPathsSettings,
            IJsonSerializationService jsonSerializationService,
            IXlsSaver xlsSaver,
            ILogger logger)
        {
            _cloudIntegrationPathsSettings = cloudIntegrationPathsSettings;
            _jsonSerializationService = jsonSerializationService;
            _xlsSaver = xlsSaver;
            _logger = logger;
        }

        public CloudType CloudType => CloudType.TransifexCloud;

        public string CloudFolder => _cloudIntegrationPathsSettings.TransifexFolder;

        private void InitializeHttpClient()
        {
            // A second authentication replaces the client, so the previous one and its handler are
            // released first.
            _httpClient?.Dispose();

            // Create proxy-aware HttpClientHandler
            var proxy = WebRequest.GetSystemWebProxy();
            // Uses the system proxy and passes the current Windows identity to it, for networks
            // behind an authenticating proxy.
            proxy.Credentials = CredentialCache.DefaultCredentials;

            var handler = new HttpClientHandler
            {
                Proxy = proxy,
                UseProxy = true,
                UseDefaultCredentials = true
            };

            _httpClient = new HttpClient(handler)
            {
                Timeout = ApiTimeout
            };

            // Basic scheme: base64 of "user:password"; for example "a:b" becomes "YTpi".
            // Encoding.ASCII turns any non-ASCII character into '?', so such credentials are sent
            // altered.
            var token = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_userName}:{_password}"));
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", token);
        }

        /// <summary>
        /// Makes no request and always reports true; wrong credentials only show up later, when a
        /// call fails EnsureSuccessStatusCode with an unauthorized status.
        /// </summary>
        public Task<bool> AuthentificationAsync(CloudAuthParameter cloudAuthParameter, CancellationToken ct = default)
        {
            _userName = cloudAuthParameter.UserName;
            _password = cloudAuthParameter.Password;

            InitializeHttpClient();
            return Task.FromResult(true);
        }

        public Task<IEnumerable<CloudProject>> GetProjectsAsync(CancellationToken ct = default)
        {
            return GetProjectsAsync(null, ct);
        }

        public Task<IEnumerable<CloudProject>> GetProjectsAsync(string nameFilter, CancellationToken ct = default)
        {
            // Completes at once with an empty array and makes no request, whatever the filter.
            return Task.FromResult((IEnumerable<CloudProject>)new CloudProject[0]);
        }

        public async Task<CloudProject> GetProjectAsync(string projectId, CancellationToken ct = default)
        {
            try
            {
                // The lambda starts a fresh request for each attempt, so a retry never reuses a
                // consumed response.
                return await HttpRetryHelper.ExecuteWithRetryAsync(
                    () => LoadProjectAsync(projectId, ct),
                    _logger,
                    "Transifex.GetProjectAsync",
                    1,
                    ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so callers can tell it apart from a failure,
                // which is wrapped below.
                throw;
            }
            catch (Exception ex)
            {
                // Wraps the error with the project ID and a readable message, keeps the original
                // as the inner exception, and logs it before throwing.
                var exceptionProject = new Exception($"{Resources.ProjectFail}, project ID: {projectId}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(exceptionProject);
                throw exceptionProject;
            }
        }

        private async Task<CloudProject> LoadProjectAsync(string projectId, CancellationToken ct)
        {
            var url = Urls.TransifexCloud.Project(projectId);
            var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
            // A non-success status throws HttpRequestException, which reaches the retry helper and
            // then the wrapper in GetProjectAsync.
            response.EnsureSuccessStatusCode();
            
            var responseContent = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var transifexProject = _jsonSerializationService.Deserialized<TransifexProject>(responseContent);
            
            // The slug becomes the project identifier used in later URLs; the name is the display
            // text.
            return new CloudProject(transifexProject.Slug, transifexProject.Name);
        }

        public async Task<IEnumerable<CloudFile>> GetFilesAsync(CloudProject cloudProject, CancellationToken ct = default)
        {
            var projectId = cloudProject.ProjectIdentifier.Id;
            
            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(
                    () => LoadFilesAsync(cloudProject, ct),
                    _logger,
                    "Transifex.GetFilesAsync",
                    1,
                    ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var exceptionProject = new Exception($"{Resources.FileFails}, project: {projectId}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(exceptionProject);
                throw exceptionProject;
            }
        }

        /// <summary>
        /// Two phases: one request lists the file slugs, then each file's details are fetched. If
        /// any detail request in a batch fails, Task.WhenAll throws and the whole listing fails, so
        /// the outer retry starts again from the slug list.
        /// </summary>
        private async Task<IEnumerable<CloudFile>> LoadFilesAsync(CloudProject cloudProject, CancellationToken ct)
        {
            var projectId = cloudProject.ProjectIdentifier.Id;
            
            // First get all file IDs
            var fileIds = await GetFileIdsAsync(projectId, ct).ConfigureAwait(false);
            
            var files = new List<CloudFile>();
            
            // Process files in small batches
            for (int i = 0; i < fileIds.Length; i += 2) // Process 2 files at a time
            {
                // Checked between batches, so cancellation stops the listing before the next pair
                // of requests.
                ct.ThrowIfCancellationRequested();
                
                // Batches of at most two: with five slugs, i takes 0, 2 and 4, giving [0,1], [2,3]
                // and [4].
                var fileIdBatch = fileIds.Skip(i).Take(2).ToArray();
                var tasks = fileIdBatch.Select(fileId => 
                    GetFileDetailsAsync(projectId, fileId, ct)).ToArray();
                
                var fileDetails = await Task.WhenAll(tasks).ConfigureAwait(false);

                // Process each file detail separately to create multiple CloudFile entries per file
                foreach (var file in fileDetails)
                {
                    // Create a CloudFile entry for each target language
                    foreach (var lang in file.AvailableLanguages.Where(f => f.Code != file.SourceLanguageCode))
                    {
                        // One entry per target language: a file with languages en, de and fr and
                        // source en yields entries for de and fr. A file with only its source
                        // language yields none.
                        files.Add(new CloudFile(
                            file.Name,
                            cloudProject.ProjectIdentifier,
                            file.Slug,
                            lang.Code,
                            file.SourceLanguageCode));
                    }
                }
            }

            return files.ToArray();
        }

        /// <summary>
        /// The folder layout here must match GetExpectedFilePath, or callers would look for
        /// downloads in the wrong place.
        /// </summary>
        public async Task<string> DownloadFileAsync(CloudFile cloudFile, CancellationToken ct = default)
        {
            // Create organized path: Transifex/ProjectName/SourceLang-TargetLang/FileName.xls
            var projectName = SanitizeFolderName(cloudFile.ProjectIdentifier?.Name ?? "Unknown");
            // The fallbacks only cover null; an empty or blank code becomes "Unknown" in
            // SanitizeFolderName, for example TargetLang "" gives "src-Unknown" only if SourceLang
            // is null.
            var langPair = $"{SanitizeFolderName(cloudFile.SourceLang ?? "src")}-{SanitizeFolderName(cloudFile.TargetLang ?? "tgt")}";
            var projectFolder = Path.Combine(CloudFolder, projectName, langPair);
            
            // Ensure the directory structure exists
            Directory.CreateDirectory(projectFolder);
            
            var fileName = cloudFile.Name;
            // The file name is sanitized too, so a name such as "a/b" is saved as "a_b.xls". The
            // folders are created before the download, so they remain even if it fails.
            var filePath = Path.Combine(projectFolder, SanitizeFolderName(fileName) + ".xls");

            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(
                    () => DownloadFileCoreAsync(cloudFile, filePath, ct),
                    _logger,
                    "Transifex.DownloadFileAsync",
                    1,
                    ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var exceptionProject = new Exception($"{Resources.DownloadFails}, file name is {fileName}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(exceptionProject);
                throw exceptionProject;
            }
        }

        private async Task<string> DownloadFileCoreAsync(CloudFile cloudFile, string filePath, CancellationToken ct)
        {
            var projectId = cloudFile.ProjectIdentifier.Id;
            var fileId = cloudFile.Id;
            var lang = cloudFile.TargetLang;

            // The download uses the file slug and target language, so each language entry from
            // LoadFilesAsync gets its own spreadsheet.
            var url = Urls.TransifexCloud.DownloadTranslationStringsAsFile(projectId, fileId, lang);
            var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            
            var responseContent = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var getTransifexTranslationStrings = 
                _jsonSerializationService.Deserialized<TransifexDownloadTranslationString[]>(responseContent);

            // Checked after the network work and before writing, so a cancelled download leaves no
            // new file.
            ct.ThrowIfCancellationRequested();
            
            // Create Excel file at filePath
            _xlsSaver.CreateNewFile(filePath, getTransifexTranslationStrings);

            // Returns null when the saver did not produce a file, instead of throwing.
            return File.Exists(filePath) ? filePath : null;
        }

        /// <summary>
        /// Gets the expected file path for a cloud file without downloading it.
        /// </summary>
        public string GetExpectedFilePath(CloudFile cloudFile)
        {
            var projectName = SanitizeFolderName(cloudFile.ProjectIdentifier?.Name ?? "Unknown");
            var langPair = $"{SanitizeFolderName(cloudFile.SourceLang ?? "src")}-{SanitizeFolderName(cloudFile.TargetLang ?? "tgt")}";
            var projectFolder = Path.Combine(CloudFolder, projectName, langPair);
            return Path.Combine(projectFolder, SanitizeFolderName(cloudFile.Name) + ".xls");
        }

        /// <summary>
        /// No retry or wrapping here: a non-success status returns false, while network errors and
        /// cancellation propagate to the caller.
        /// </summary>
        public async Task<bool> UploadTranslationStringAsync(CloudFile cloudFile, string filePath, string key, string context, string translation, CancellationToken ct = default)
        {
            var projectId = cloudFile.ProjectIdentifier.Id;
            var fileId = cloudFile.Id;
            var lang = cloudFile.TargetLang;

            var url = Urls.TransifexCloud.UploadTranslationStrings(projectId, fileId, lang);
            // The string is addressed by the hash of its key and context, so the same key with a
            // different context targets a different entry.
            var key_context_hash = GetMd5Hash(key, context);
            var transifexUploadTranslationString =
                _jsonSerializationService.SerializedToString(new[]
                {
                    new TransifexUploadTranslationString(key_context_hash, translation)
                });

            var content = new StringContent(transifexUploadTranslationString, Encoding.UTF8, "application/json");
            // Disposing the request also disposes the JSON content assigned to it.
            using (var request = new HttpRequestMessage(HttpMethod.Put, url))
            {
                request.Content = content;

                var response = await _httpClient.SendAsync(request, ct).ConfigureAwait(false);

                return response.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Unlike the string upload, a non-success status throws, and there is no retry. The file
        /// is streamed from disk, not buffered.
        /// </summary>
        public async Task UploadFileAsync(CloudFile cloudFile, string filePath, CancellationToken ct = default)
        {
            var projectId = cloudFile.ProjectIdentifier.Id;
            var fileId = cloudFile.Id;
            var lang = cloudFile.TargetLang;

            var url = Urls.TransifexCloud.UploadTranslationFile(projectId, fileId, lang);
            
            // Use file stream to avoid loading entire file into memory
            using (var fileStream = File.OpenRead(filePath))
            using (var streamContent = new StreamContent(fileStream))
            {
                var formContent = new MultipartFormDataContent();
                var fileName = Path.GetFileName(filePath);
                streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The service receives the file under the form field "file" with its on-disk name.
                formContent.Add(streamContent, "file", fileName);

                using (var request = new HttpRequestMessage(HttpMethod.Put, url))
                {
                    request.Content = formContent;

                    var response = await _httpClient.SendAsync(request, ct).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        private async Task<string[]> GetFileIdsAsync(string projectId, CancellationToken ct)
        {
            var url = Urls.TransifexCloud.Files(projectId);
            var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            
            var responseContent = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var transifexFiles = _jsonSerializationService.Deserialized<TransifexFile[]>(responseContent);
            
            // The slugs serve as file IDs for the detail and download URLs.
            return transifexFiles.Select(f => f.Slug).ToArray();
        }

        private async Task<TransifexFile> GetFileDetailsAsync(string projectId, string fileId, CancellationToken ct)
        {
            var url = Urls.TransifexCloud.FileDetails(projectId, fileId);
            var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            
            var responseContent = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            return _jsonSerializationService.Deserialized<TransifexFile>(responseContent);
        }

        private string GetMd5Hash(string key, string context)
        {
            // Key and context are joined with a colon, so a null context hashes the same as an
            // empty one: key "a" gives "a:" in both cases.
            var inputBytes = Encoding.UTF8.GetBytes(key + ":" + context);
            var provider = new MD5CryptoServiceProvider();
            var hash = provider.ComputeHash(inputBytes);
            // Each byte becomes two lowercase hex digits, giving a 32-character string for the
            // 16-byte MD5 digest.
            return hash.Aggregate("", (current, b) => current + b.ToString("x2"));
        }

        // Helper method to sanitize folder names by removing invalid characters
        private static string SanitizeFolderName(string name)
        {
            // Null, empty or whitespace-only input gives the placeholder "Unknown", so a path
            // segment is never empty.
            if (string.IsNullOrWhiteSpace(name))
                return "Unknown";

            // Remove or replace invalid folder name characters
            var invalidChars = Path.GetInvalidFileNameChars();
            // Each invalid character is replaced rather than removed, so "??" becomes "__". Trim
            // then strips surrounding spaces, so "  de " becomes "de".
            var sanitized = new string(name.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
            return sanitized.Trim();
        }
    }
}
