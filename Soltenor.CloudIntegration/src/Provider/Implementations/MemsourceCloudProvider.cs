/*
 * Talks to the Phrase TMS REST API for one signed-in session. AuthentificationAsync stores the
 * region and rebuilds the shared HttpClient with a token, and every later call reuses that client
 * and region, so it must run first. Projects and jobs are fetched page by page through GetAsync
 * inside HttpRetryHelper, and the job list is cached on the CloudProject. A download streams a
 * bilingual file into a per-project, per-language folder under CloudFolder, and an upload posts
 * that file back. Listing and download failures other than cancellation are logged and rethrown
 * with a localized message.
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
using Soltenor.CloudIntegration.Resources;
using Soltenor.CloudIntegration.Results;
using Soltenor.CloudIntegration.Results.Memsource;
using Soltenor.CloudIntegration.Services;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.Network;
using Soltenor.Utilities.Serialization;
using Soltenor.Utilities.Settings.Interfaces;

namespace Soltenor.CloudIntegration.Provider.Implementations
{
    /// <summary>
    /// Phrase TMS (formerly Memsource): signs in with user name and password, or exchanges an API
    /// token for an access token; projects and jobs are read page by page; a job downloads as a
    /// bilingual file and is uploaded back as one.
    /// </summary>
    [ExportMetadata("CloudType", CloudType.MemsourceCloud)]
    [Export(typeof(ICloudProvider))]
    public class MemsourceCloudProvider : ICloudProvider
    {
        /// <summary>
        /// Set as the Timeout of each HttpClient that InitializeHttpClient creates.
        /// </summary>
        private static readonly TimeSpan ApiTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Taken from CloudAuthParameter.Server when signing in and passed to every
        /// Urls.MemsourceCloud builder afterwards.
        /// </summary>
        private string _region;
        /// <summary>
        /// Stays null until AuthentificationAsync runs. Each sign-in replaces it, and all other
        /// calls use whichever client is current.
        /// </summary>
        private HttpClient _httpClient;

        private readonly ICloudIntegrationPathsSettings _cloudIntegrationPathsSettings;
        private readonly IJsonSerializationService _jsonSerializationService;
        private readonly ILogger _logger;

        [ImportingConstructor]
        public MemsourceCloudProvider(ICloudIntegrationPathsSettings cloudIntegrationPathsSettings, IJsonSerializationService jsonSerializationService, ILogger logger)
        {
            _cloudIntegrationPathsSettings = cloudIntegrationPathsSettings;
            _jsonSerializationService = jsonSerializationService;
            _logger = logger;
        }

        public CloudType CloudType => CloudType.MemsourceCloud;

        public string CloudFolder => _cloudIntegrationPathsSettings.MemsourceFolder;

        /// <summary>
        /// Disposes the previous client, then builds a new one that goes through the system proxy
        /// with the default credentials. The authorization becomes a default header, so every later
        /// request carries it. Sign-in calls this with null first, so the login request goes out
        /// without a header, and then again with the token it obtained.
        /// </summary>
        private void InitializeHttpClient(AuthenticationHeaderValue authorization)
        {
            _httpClient?.Dispose();
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            var handler = new HttpClientHandler() { Proxy = proxy, UseProxy = true, UseDefaultCredentials = true };
            _httpClient = new HttpClient(handler) { Timeout = ApiTimeout };
            _httpClient.DefaultRequestHeaders.Authorization = authorization;
        }

        /// <summary>
        /// Returns false when the server refuses the credentials or the token; the session token (or
        /// access token) is then checked once with who-am-i.
        /// </summary>
        public async Task<bool> AuthentificationAsync(CloudAuthParameter cloudAuthParameter, CancellationToken ct = default)
        {
            // The region is stored before any request is made, so the login URL and all later URLs
            // use it.
            _region = cloudAuthParameter.Server;
            InitializeHttpClient(null);

            AuthenticationHeaderValue authorization;
            // The API-token path is taken only when PreferApiTokenAuth is true and ApiToken is
            // non-empty. If PreferApiTokenAuth is true but ApiToken is "", the user name and
            // password are used instead.
            if (cloudAuthParameter.PreferApiTokenAuth && !string.IsNullOrEmpty(cloudAuthParameter.ApiToken))
            {
                // An OAuth 2.0 token-exchange form that posts the stored API token as the subject
                // token.
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "urn:ietf:params:oauth:grant-type:token-exchange" },
                    { "subject_token", cloudAuthParameter.ApiToken }
                });
                var response = await _httpClient.PostAsync(Urls.MemsourceCloud.OAuthToken(_region), form, ct).ConfigureAwait(false);
                // A refused exchange returns false. A network error or timeout is not caught here
                // and reaches the caller.
                if (!response.IsSuccessStatusCode) return false;
                var oauth = _jsonSerializationService.Deserialized<PhraseOAuthResponse>(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                // The access token is sent with the Bearer scheme. The login path instead sends
                // its session token with the ApiToken scheme.
                authorization = new AuthenticationHeaderValue("Bearer", oauth.AccessToken);
            }
            else
            {
                var json = _jsonSerializationService.SerializedToString(new MemsourceAuthData { UserName = cloudAuthParameter.UserName, Password = cloudAuthParameter.Password });
                var response = await _httpClient.PostAsync(Urls.MemsourceCloud.Login(_region), new StringContent(json, Encoding.UTF8, "application/json"), ct).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) return false;
                var auth = _jsonSerializationService.Deserialized<MemsourceAuthResponse>(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                authorization = new AuthenticationHeaderValue("ApiToken", auth.Token);
            }

            // The client is rebuilt so that the new header is on every request from here on.
            InitializeHttpClient(authorization);
            // Even after a successful login, a failing who-am-i call (for example 401) makes the
            // method return false.
            var whoAmI = await _httpClient.GetAsync(Urls.MemsourceCloud.WhoAmI(_region), ct).ConfigureAwait(false);
            return whoAmI.IsSuccessStatusCode;
        }

        public async Task<IEnumerable<CloudProject>> GetProjectsAsync(CancellationToken ct = default)
        {
            return await GetProjectsAsync(null, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// The parameterless overload passes null here. Cancellation is rethrown unchanged so
        /// callers can tell it apart from a failure. Any other exception is wrapped with the
        /// localized message and the helper's friendly text, logged, and thrown with the original
        /// as the inner exception.
        /// </summary>
        public async Task<IEnumerable<CloudProject>> GetProjectsAsync(string nameFilter, CancellationToken ct = default)
        {
            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(() => LoadProjectsAsync(nameFilter, ct), _logger, "Memsource.GetProjectsAsync", 1, ct).ConfigureAwait(false);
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
            var projects = new List<CloudProject>();
            // Pages are read from 0 until page + 1 reaches TotalPages. TotalPages 3 reads pages 0,
            // 1 and 2. TotalPages 0 or 1 reads only page 0.
            for (var page = 0; ; page++)
            {
                ct.ThrowIfCancellationRequested();
                var result = await GetAsync<MemsourceProjects>(Urls.MemsourceCloud.Projects(page, nameFilter, _region), ct).ConfigureAwait(false);
                // A page with null Items adds nothing. Each project keeps its UID as the id, along
                // with its source and target language codes.
                projects.AddRange((result.Items ?? new List<MemsourceProjectItem>()).Select(x =>
                    new CloudProject(x.UID, x.Name) { SourceLanguage = x.SourceLang, TargetLanguages = x.TargetLangs }));

                if (page + 1 >= result.TotalPages)
                    return projects;
            }
        }

        public Task<CloudProject> GetProjectAsync(string projectId, CancellationToken ct = default)
        {
            return Task.FromResult<CloudProject>(null);
        }

        public async Task<IEnumerable<CloudFile>> GetFilesAsync(CloudProject cloudProject, CancellationToken ct = default)
        {
            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(() => LoadFilesAsync(cloudProject, ct), _logger, "Memsource.GetFilesAsync", 1, ct).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var exception = new Exception($"{Messages.FileFails}, project: {cloudProject.Name}: {HttpRetryHelper.GetUserFriendlyErrorMessage(ex)}", ex);
                _logger.Error(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Every job of the project is read once and kept on the project; each job becomes one file
        /// entry named by its workflow step when it has one.
        /// </summary>
        private async Task<IEnumerable<CloudFile>> LoadFilesAsync(CloudProject cloudProject, CancellationToken ct)
        {
            // Jobs are requested only while CachedAllJobs is null. After that, every call builds
            // files from the cached list without a request, so jobs added on the server appear
            // only once the cache is cleared.
            if (cloudProject.CachedAllJobs == null)
            {
                var jobs = new List<MemsourceJobPart>();
                for (var page = 0; ; page++)
                {
                    ct.ThrowIfCancellationRequested();
                    var result = await GetAsync<MemsourceJob>(Urls.MemsourceCloud.Jobs(cloudProject.ProjectIdentifier.Id, page, _region), ct).ConfigureAwait(false);
                    jobs.AddRange(result.Parts ?? new List<MemsourceJobPart>());
                    if (page + 1 >= result.TotalPages)
                        break;
                }

                cloudProject.CachedAllJobs = jobs;
                // Jobs without a step are left out. Steps are made distinct by Id, take their name
                // and level from the first job in each group, and are sorted by level. For
                // example, jobs with step ids 5, 5, 7 at levels 2, 2, 1 give [7, 5].
                cloudProject.WorkflowSteps = jobs.Where(j => j.WorkflowStep != null).GroupBy(j => j.WorkflowStep.Id)
                    .Select(g => new CloudWorkflowStep { Id = g.Key, Name = g.First().WorkflowStep.Name, WorkflowLevel = g.First().WorkflowStep.WorkflowLevel })
                    .OrderBy(s => s.WorkflowLevel).ToList();
            }

            // Each job becomes a new CloudFile. Its name comes from FileName, its id from the job
            // UID, its source language from the project and its target language from the job.
            // WorkflowStepName is null when the job has no step.
            return cloudProject.CachedAllJobs.Select(j => new CloudFile(j.FileName, j.UID, cloudProject.SourceLanguage, j.TargetLang)
            {
                ProjectIdentifier = cloudProject.ProjectIdentifier,
                WorkflowStepName = j.WorkflowStep?.Name
            }).ToList();
        }

        public async Task<string> DownloadFileAsync(CloudFile cloudFile, CancellationToken ct = default)
        {
            // The path is built and its folder created outside the try, so an error here is
            // neither wrapped nor retried.
            var filePath = GetExpectedFilePath(cloudFile);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            try
            {
                return await HttpRetryHelper.ExecuteWithRetryAsync(() => DownloadFileCoreAsync(cloudFile, filePath, ct), _logger, "Memsource.DownloadFileAsync", 1, ct).ConfigureAwait(false);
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

        /// <summary>
        /// POSTs a JSON body naming the job id. ResponseHeadersRead lets SaveContentToFileAsync
        /// stream the body into the file instead of buffering it. A non-success status throws, and
        /// the retry helper sees that exception.
        /// </summary>
        private async Task<string> DownloadFileCoreAsync(CloudFile cloudFile, string filePath, CancellationToken ct)
        {
            var json = _jsonSerializationService.SerializedToString(new MemsourceBlFileRequest(cloudFile.Id));
            using (var request = new HttpRequestMessage(HttpMethod.Post, Urls.MemsourceCloud.BilingualFile(cloudFile.ProjectIdentifier.Id, _region)))
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                using (var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    await HttpRetryHelper.SaveContentToFileAsync(response, filePath, ct).ConfigureAwait(false);
                }
            }

            return filePath;
        }

        /// <summary>
        /// CloudFolder\Project\Source-Target[\Workflow step]\Name.xliff, so the jobs of one file in
        /// several steps or languages do not overwrite each other.
        /// </summary>
        public string GetExpectedFilePath(CloudFile cloudFile)
        {
            // Example: CloudFolder C:\M, project "Web:Site", languages en and de, step Review,
            // file a.docx gives C:\M\Web_Site\en-de\Review\a.docx.xliff. Missing parts become
            // "Unknown".
            var folder = Path.Combine(CloudFolder, SanitizeFolderName(cloudFile.ProjectIdentifier?.Name),
                $"{SanitizeFolderName(cloudFile.SourceLang)}-{SanitizeFolderName(cloudFile.TargetLang)}");
            if (!string.IsNullOrEmpty(cloudFile.WorkflowStepName))
                folder = Path.Combine(folder, SanitizeFolderName(cloudFile.WorkflowStepName));

            return Path.Combine(folder, SanitizeFolderName(cloudFile.Name) + ".xliff");
        }

        /// <summary>
        /// The bilingual file names its job inside, so the upload needs no job id.
        /// </summary>
        public async Task UploadFileAsync(CloudFile cloudFile, string filePath, CancellationToken ct = default)
        {
            // Sends a multipart form with one part named "file", typed octet-stream and named
            // after the local file. This call is not retried or wrapped, so a failing status
            // reaches the caller as the exception from EnsureSuccessStatusCode.
            using (var fileStream = File.OpenRead(filePath))
            using (var streamContent = new StreamContent(fileStream))
            using (var content = new MultipartFormDataContent())
            {
                streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Add(streamContent, "file", Path.GetFileName(filePath));

                var response = await _httpClient.PostAsync(Urls.MemsourceCloud.UploadBilingualFile(_region), content, ct).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
            }
        }

        public Task<bool> UploadTranslationStringAsync(CloudFile cloudFile, string filePath, string key, string context, string translation, CancellationToken ct = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws on any non-success status before deserializing, so callers never get an object
        /// built from an error body.
        /// </summary>
        private async Task<T> GetAsync<T>(string url, CancellationToken ct)
        {
            var response = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return _jsonSerializationService.Deserialized<T>(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Null or whitespace gives "Unknown". Otherwise each invalid file-name character becomes
        /// '_' and the result is trimmed. A result made only of dots, such as "." or "..", also
        /// gives "Unknown", so it can never point at the current or parent folder.
        /// </summary>
        private static string SanitizeFolderName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "Unknown";

            var invalidChars = Path.GetInvalidFileNameChars();
            var sanitized = new string(name.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray()).Trim();
            return sanitized.All(c => c == '.') ? "Unknown" : sanitized;
        }
    }
}
