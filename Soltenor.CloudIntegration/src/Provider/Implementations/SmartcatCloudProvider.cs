/*
 * Connects the application to Smartcat: it signs in with Basic authentication, lists projects and
 * their documents, downloads a document as an XLIFF file into a local folder tree, and uploads a
 * translated file back. AuthentificationAsync must run first, because it stores the account, key
 * and region and builds the HttpClient that every later call uses. Project, file and download
 * calls run through HttpRetryHelper and turn failures other than cancellation into logged
 * exceptions. A download starts a server export task, polls it until it completes, then streams
 * the result to a path built from the project, the language pair and the document folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Soltenor.CloudIntegration.Results;
using Soltenor.Utilities.Network;
using System.IO;
using System.Text;
using System.ComponentModel.Composition;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.Settings.Interfaces;
using Soltenor.CloudIntegration.Services;
using Soltenor.CloudIntegration.Resources;
using Soltenor.Utilities.Logs;

namespace Soltenor.CloudIntegration.Provider.Implementations
{
    [ExportMetadata("CloudType", CloudType.SmartcatCloud)]
    [Export(typeof(ICloudProvider))]
    public class SmartcatCloudProvider : ICloudProvider
    {
        /// <summary>
        /// Set only by AuthentificationAsync. _region holds the Server value and is passed as the
        /// region argument of every Urls.SmartcatCloud call.
        /// </summary>
        private string _userName;
        private string _password;
        private string _region;  
        /// <summary>
        /// Null until AuthentificationAsync runs, so any other network method called first throws
        /// NullReferenceException.
        /// </summary>
        private HttpClient _httpClient;

        private static readonly TimeSpan ApiTimeout = TimeSpan.FromSeconds(30);  

        private readonly ICloudIntegrationPathsSettings _cloudIntegrationPathsSettings;
        private readonly IJsonSerializationService _jsonSerializationService;
        private readonly ILogger _logger;

        [ImportingConstructor]
        public SmartcatCloudProvider(ICloudIntegrationPathsSettings cloudIntegrationPathsSettings, IJsonSerializationService jsonSerializationService, ILogger logger)
        {
            _cloudIntegrationPathsSettings = cloudIntegrationPathsSettings;
            _jsonSerializationService = jsonSerializationService;
            _logger = logger;
        }

        public CloudType CloudType => CloudType.SmartcatCloud;

        public string CloudFolder => _cloudIntegrationPathsSettings.SmartcatFolder;

        /// <summary>
        /// Disposing the old client first means each sign-in releases the previous client and
        /// handler.
        /// </summary>
        private void InitializeHttpClient()
        {
            _httpClient?.Dispose();
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            var handler = new HttpClientHandler() { Proxy = proxy, UseProxy = true, UseDefaultCredentials = true };
            _httpClient = new HttpClient(handler) { Timeout = ApiTimeout };
            // The Basic value is Base64 of the ASCII bytes of "user:password". For example, user a
            // with password b gives "a:b" and the header "Basic YTpi".
            var svcCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_userName}:{_password}"));
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", svcCredentials);
        }

        public async Task<bool> AuthentificationAsync(CloudAuthParameter cloudAuthParameter, CancellationToken ct = default)
        {
            _userName = cloudAuthParameter.UserName;
            _password = cloudAuthParameter.Password;
            _region = cloudAuthParameter.Server;
            InitializeHttpClient();

            // Listing projects with no name filter doubles as the credential check.
            var authUrl = Urls.SmartcatCloud.GetProjectsUrl(_region, null);
            var response = await _httpClient.GetAsync(authUrl, ct).ConfigureAwait(false);
            
            // Never returns false: success returns true, any other status throws, and transport
            // errors from GetAsync propagate unchanged.
            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            // 401 and 403 both give the credentials and region message. Any other status, such as
            // 500, gives "Smartcat returned HTTP 500 (…)" with the server's reason phrase.
            var message = (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                ? "Authentication failed. Please verify your Account ID, API Key and Server region."
                : $"Smartcat returned HTTP {(int)response.StatusCode} ({response.ReasonPhrase}).";
            throw new Exception(message);
        }

        public async Task<IEnumerable<CloudProject>> GetProjectsAsync(CancellationToken ct = default)
        {
            return await GetProjectsAsync(null, ct).ConfigureAwait(false);
        }

        public async Task<IEnumerable<CloudProject>> GetProjectsAsync(string nameFilter, CancellationToken ct = default)
        {
            // Cancellation is rethrown unwrapped so callers can tell a cancel from a failure. Any
            // other exception is wrapped with ProjectsFail plus HttpRetryHelper's friendly text,
            // logged, and rethrown with the original as InnerException.
            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(() => LoadProjectsAsync(nameFilter, ct), _logger, "Smartcat.GetProjectsAsync", 1, ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var exception = new Exception($"{Messages.ProjectsFail}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(exception);
                throw exception;
            }
        }

        private async Task<IEnumerable<CloudProject>> LoadProjectsAsync(string nameFilter, CancellationToken ct)
        {
            var url = Urls.SmartcatCloud.GetProjectsUrl(_region, nameFilter);
            var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var projects = _jsonSerializationService.Deserialized<SmartcatProject[]>(bytes);

            // Projects without documents are dropped. Where and Select are deferred, so they run
            // when the caller enumerates the result, after the retry wrapper has returned.
            return projects
                .Where(x => x.Documents.Any()) 
                .Select(y => new CloudProject(y.Id, y.Name));
        }

        public Task<CloudProject> GetProjectAsync(string projectId, CancellationToken ct = default)
        {
            return Task.FromResult<CloudProject>(null);
        }

        public async Task<IEnumerable<CloudFile>> GetFilesAsync(CloudProject cloudProject, CancellationToken ct = default)
        {
            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(() => LoadFilesAsync(cloudProject, ct), _logger, "Smartcat.GetFilesAsync", 1, ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the project and download paths, this message is the fixed FileFails text
                // without the friendly detail; the cause stays in InnerException.
                var exception = new Exception(Messages.FileFails, ex);
                _logger.Error(exception);
                throw exception;
            }
        }

        private async Task<IEnumerable<CloudFile>> LoadFilesAsync(CloudProject cloudProject, CancellationToken ct)
        {
            var url = Urls.SmartcatCloud.Project(cloudProject.ProjectIdentifier.Id, _region);
            var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var result = _jsonSerializationService.Deserialized<SmartcatProject>(bytes);

            // Each document inherits the caller's ProjectIdentifier, so GetLocalFilePath can name
            // the project folder. This projection is also deferred.
            return result.Documents.Select(y => new CloudFile(y.Name, y.Id, CreateLanguage(y.SourceLanguage), CreateLanguage(y.TargetLanguage), ExtractFolderPath(y.FullPath, y.Name)) { ProjectIdentifier = cloudProject.ProjectIdentifier });
        }

        public async Task<string> DownloadFileAsync(CloudFile cloudFile, CancellationToken ct = default)
        {
            // The directory is created once, before the retry wrapper, so only the network work
            // and the file write are repeated.
            string filePath = GetLocalFilePath(cloudFile, ".xliff");

            string directoryPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(() => DownloadFileCoreAsync(cloudFile, filePath, ct), _logger, "Smartcat.DownloadFileAsync", 1, ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var exception = new Exception($"{Messages.DownloadFails}, file name is {cloudFile.Name}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(exception);
                throw exception;
            }
        }

        private async Task<string> DownloadFileCoreAsync(CloudFile cloudFile, string filePath, CancellationToken ct)
        {
            var url = Urls.SmartcatCloud.GetTask(cloudFile.Id, _region);
            // An empty POST starts an export task. The reply carries the task id used both for
            // polling and for the download URL.
            var taskResponse = await _httpClient.PostAsync(url, new ByteArrayContent(new byte[0]), ct).ConfigureAwait(false);
            taskResponse.EnsureSuccessStatusCode();

            var bytes = await taskResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var result = _jsonSerializationService.Deserialized<SmartcatTask>(bytes);

            // Waiting throws on failure or timeout, so the download runs only for a completed
            // task.
            await WaitForExportTaskCompletionAsync(result.Id, ct);

            var downloadUrl = Urls.SmartcatCloud.DownloadFile(result.Id, _region);

            // With ResponseHeadersRead the call returns once headers arrive, so
            // SaveContentToFileAsync streams the body into the file rather than buffering it
            // first.
            using (var downloadResponse = await _httpClient.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
            {
                downloadResponse.EnsureSuccessStatusCode();
                await HttpRetryHelper.SaveContentToFileAsync(downloadResponse, filePath, ct).ConfigureAwait(false);
            }

            return File.Exists(filePath) ? filePath : null;
        }

        /// <summary>
        /// Builds CloudFolder, project, source-target, optional folders, then name.xliff. Example:
        /// project Docs, en to de, FolderPath "guides/../v1", name intro gives Docs, en-de, guides,
        /// v1, intro.xliff under CloudFolder.
        /// </summary>
        private string GetLocalFilePath(CloudFile cloudFile, string extension)
        {
            string relativeFileName = $"{SanitizeFolderName(cloudFile.Name)}{extension}";
            // A missing project name or language falls back to Unknown, src or tgt, so all three
            // levels are always present.
            string projectFolder = SanitizeFolderName(cloudFile.ProjectIdentifier?.Name ?? "Unknown");
            string langCombination = $"{SanitizeFolderName(cloudFile.SourceLang ?? "src")}-{SanitizeFolderName(cloudFile.TargetLang ?? "tgt")}";

            if (string.IsNullOrEmpty(cloudFile.FolderPath))
            {
                return Path.Combine(CloudFolder, projectFolder, langCombination, relativeFileName);
            }

            // Both slash kinds split the path, empty pieces are skipped, and "." or ".." segments
            // (after trimming) are dropped before each segment is sanitized.
            var folderSegments = cloudFile.FolderPath
                .Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => s.Trim() != "." && s.Trim() != "..")
                .Select(SanitizeFolderName)
                .ToArray();

            // A path made only of separators or dot segments, such as "/./", falls back to the
            // layout without folders.
            if (folderSegments.Length == 0)
            {
                return Path.Combine(CloudFolder, projectFolder, langCombination, relativeFileName);
            }

            var normalizedFolderPath = Path.Combine(folderSegments);
            return Path.Combine(CloudFolder, projectFolder, langCombination, normalizedFolderPath, relativeFileName);
        }

        /// <summary>
        /// Null or whitespace gives Unknown. Invalid file-name characters become '_' and the result
        /// is trimmed, and an all-dot result also gives Unknown. Example: "a/b " becomes "a_b".
        /// </summary>
        private static string SanitizeFolderName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "Unknown";

            var invalidChars = Path.GetInvalidFileNameChars();
            var sanitized = new string(name.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray()).Trim();
            if (sanitized.All(c => c == '.')) return "Unknown";
            return sanitized;
        }

        /// <summary>
        /// Polls up to 30 times: the first check is immediate and the rest are one second apart, so
        /// at most about 29 seconds of waiting. A failed status check, or a task that never reports
        /// completed, throws, so no download follows.
        /// </summary>
        private async Task WaitForExportTaskCompletionAsync(string taskId, CancellationToken ct = default)
        {
            var maxAttempts = 30;
            var delayBetweenAttempts = TimeSpan.FromSeconds(1);

            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                if (attempt > 0)
                {
                    await Task.Delay(delayBetweenAttempts, ct);
                }

                try
                {
                    var url = Urls.SmartcatCloud.GetTaskStatus(taskId, _region);
                    var taskStatusResponse = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
                    
                    taskStatusResponse.EnsureSuccessStatusCode();
                    
                    var bytes = await taskStatusResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var taskResult = _jsonSerializationService.Deserialized<SmartcatTask>(bytes);

                    if (taskResult.IsCompleted)
                    {
                        return;
                    }
                    else if (taskResult.IsFailed)
                    {
                        throw new Exception("Export task failed on Smartcat server");
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex) when (!ex.Message.Contains("Export task failed"))
                {
                    _logger.Info($"Smartcat export task status check failed (taskId: {taskId}, attempt: {attempt + 1}): {ex.Message}");
                    throw;
                }
            }
            throw new TimeoutException("Export task did not complete on Smartcat server");
        }

        /// <summary>
        /// Returns the path DownloadFileAsync writes to, without any request.
        /// </summary>
        public string GetExpectedFilePath(CloudFile cloudFile)
        {
            return GetLocalFilePath(cloudFile, ".xliff");
        }

        public async Task UploadFileAsync(CloudFile cloudFile, string filePath, CancellationToken ct = default)
        {
            // This call has no retry wrapper or exception wrapping, so HTTP errors surface
            // directly from EnsureSuccessStatusCode.
            var url = Urls.SmartcatCloud.UploadFile(cloudFile.Id, true, true, _region);
            using (var fileStream = File.OpenRead(filePath))
            using (var streamContent = new StreamContent(fileStream))
            {
                var content = new MultipartFormDataContent();
                var fileName = Path.GetFileName(filePath);

                streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The file goes as one multipart part named translationFile, typed
                // application/octet-stream, carrying the local file name.
                content.Add(streamContent, "translationFile", fileName);

                using (var request = new HttpRequestMessage(HttpMethod.Put, url))
                {
                    request.Content = content;
                    var response = await _httpClient.SendAsync(request, ct).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        public Task<bool> UploadTranslationStringAsync(CloudFile cloudFile, string filePath, string key, string context, string translation, CancellationToken ct = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Underscores become hyphens, and with more than two parts only the first and last are
        /// kept. For example, zh_Hans_CN gives zh-CN, en_US gives en-US, and de stays de.
        /// </summary>
        private string CreateLanguage(string languageCode)
        {
            var languages = languageCode.Replace("_", "-").Split('-');
            if (languages.Length > 2)
            {
                return $"{languages[0]}-{languages.Last()}";
            }

            return $"{languageCode.Replace("_", "-")}";
        }

        /// <summary>
        /// Extracts the folder part of Smartcat's FullPath, i.e. everything before the last '/'.
        /// Returns null when the path holds no folder.
        /// </summary>
        private string ExtractFolderPath(string fullPath, string fileName)
        {
            if (string.IsNullOrEmpty(fullPath)) return null;

            // Smartcat FullPath starts with / sometimes, normalize it
            var normalizedPath = fullPath.TrimStart('/');

            // A path that is only the file name, such as "/report.docx" for report.docx, has no
            // folder.
            if (normalizedPath == fileName) return null;

            int lastSlash = normalizedPath.LastIndexOf('/');
            // After TrimStart the string cannot start with '/', so this catches the no-slash case.
            // Otherwise "A/B/report.docx" yields "A/B".
            if (lastSlash <= 0) return null;

            return normalizedPath.Substring(0, lastSlash);
        }
    }
}
