using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Soltenor.CloudIntegration;
using Soltenor.CloudIntegration.Resources;
using Soltenor.CloudIntegration.Services;
using Soltenor.Core.Data.Files.BlFiles.Implementations;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Regexes;
using Xunit;

namespace Soltenor.Tests.Cloud
{
    /// <summary>
    /// Each platform's round trip against the stand-in server: sign in, list projects and files,
    /// download a file, load it, change a target, save it through the program's cloud saver, and the
    /// server holds the new translation.
    /// </summary>
    [Collection("ServerUrl")]
    public class CloudProviderTests : IClassFixture<CloudComposition>
    {
        /// <summary>
        /// xUnit creates this fixture once for the class and disposes it after the last test, and
        /// its Dispose deletes each platform's local Demo, Other and demo folders.
        /// </summary>
        private readonly CloudComposition _cloud;

        public CloudProviderTests(CloudComposition cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// Loads the downloaded file, wraps it with its cloud origin as CloudBlFileLoader does, sets
        /// the first target and saves through the program's cloud saver, which uploads the file.
        /// </summary>
        private async Task ChangeTargetAndSave(CloudType type, CloudFile cloudFile, string path, string target)
        {
            // CloudBlFile pairs the loaded file with its platform and the listed cloud file, which
            // is what the saver is given. Only the first unit's target is replaced, by a single
            // text element.
            var file = new CloudBlFile(_cloud.Load(path), type, cloudFile);
            file.TranslationUnits[0].Target.Update(new List<SegmentElement> { new TextSegmentElement(target) });
            await _cloud.Container.GetExportedValue<ICloudBlFileSaver>().SaveBlFile(file);
        }

        [Fact]
        public async Task Crowdin_round_trip_exports_and_uploads_only_the_chosen_file()
        {
            // Crowdin signs in with a token plus an organization domain, and a success shows as
            // true rather than as an absence of exceptions.
            var provider = _cloud.Provider(CloudType.CrowdinCloud);
            Assert.True(await provider.AuthentificationAsync(new CloudAuthParameter { AccountKey = "crowdin-token", OrganizationDomain = "acme" }));

            var project = (await provider.GetProjectsAsync()).Single(p => p.Name == "Demo");
            // A search for "Dem" must give exactly one project, Demo, so the search matches on
            // part of the name.
            Assert.Equal("Demo", (await provider.GetProjectsAsync("Dem")).Single().Name);
            Assert.Equal(new[] { "de" }, project.TargetLanguages);
            var files = (await provider.GetFilesAsync(project)).ToList();
            // The names are sorted before comparing, so the order the provider lists them in does
            // not matter.
            Assert.Equal(new[] { "guide.docx", "notes.txt" }, files.Select(f => f.Name).OrderBy(n => n));

            var guide = files.Single(f => f.Name == "guide.docx");
            var path = await provider.DownloadFileAsync(guide);
            // The download lands at the very path GetExpectedFilePath predicts for the same file.
            Assert.Equal(provider.GetExpectedFilePath(guide), path);
            // The export names only guide.docx among the root's children, which shows that just
            // the chosen file was exported and not the whole project.
            Assert.Equal(new[] { "guide.docx" }, XDocument.Load(path).Root.Elements().Select(e => (string)e.Attribute("original")));

            await ChangeTargetAndSave(CloudType.CrowdinCloud, guide, path, "Hallo, Welt");
            Assert.Contains("Hallo, Welt", File.ReadAllText(_cloud.ServerFile("crowdin", "Demo", "guide.docx.xliff")));
            // notes.txt on the server still holding "Lies mich" shows that the save replaced only
            // guide.docx's translation.
            Assert.Contains("Lies mich", File.ReadAllText(_cloud.ServerFile("crowdin", "Demo", "notes.txt.xliff")));
        }

        [Fact]
        public async Task Smartcat_round_trip_keeps_same_named_files_of_two_projects_apart()
        {
            var provider = _cloud.Provider(CloudType.SmartcatCloud);
            // Smartcat takes the account ID and API key in the user name and password fields.
            Assert.True(await provider.AuthentificationAsync(new CloudAuthParameter { UserName = "account-id", Password = "api-key", Server = "" }));

            var projects = (await provider.GetProjectsAsync()).ToList();
            var demo = (await provider.GetFilesAsync(projects.Single(p => p.Name == "Demo"))).Single();
            var other = (await provider.GetFilesAsync(projects.Single(p => p.Name == "Other"))).Single();
            Assert.Equal("Manuals", demo.FolderPath);
            // Both projects hold a guide.docx under Manuals, and different expected paths keep one
            // download from overwriting the other locally.
            Assert.NotEqual(provider.GetExpectedFilePath(demo), provider.GetExpectedFilePath(other));

            var path = await provider.DownloadFileAsync(demo);
            Assert.Contains("Hallo Welt", File.ReadAllText(path));
            await ChangeTargetAndSave(CloudType.SmartcatCloud, demo, path, "Hallo, Welt");
            Assert.Contains("Hallo, Welt", File.ReadAllText(_cloud.ServerFile("smartcat", "Demo", "Manuals", "guide.docx.xliff")));
            // The Other project's copy keeps its own translation, so the upload reached the Demo
            // project only.
            Assert.Contains("Auf Wiedersehen", File.ReadAllText(_cloud.ServerFile("smartcat", "Other", "Manuals", "guide.docx.xliff")));
        }

        [Fact]
        public async Task Transifex_round_trip_from_a_pasted_project_address_uploads_each_string_by_key_and_context()
        {
            var provider = _cloud.Provider(CloudType.TransifexCloud);
            Assert.True(await provider.AuthentificationAsync(new CloudAuthParameter { UserName = "tx-user", Password = "tx-password" }));

            // The cloud window passes on the first group of the address a user pastes.
            var project = await provider.GetProjectAsync(RegexUtils.Urls.TransifexProjectUrl.Match("https://app.transifex.com/acme/demo/dashboard/").Groups[1].Value);
            var file = (await provider.GetFilesAsync(project)).Single();
            Assert.Equal(new[] { "strings", "en", "de" }, new[] { file.Name, file.SourceLang, file.TargetLang });

            var path = await provider.DownloadFileAsync(file);
            // Transifex strings arrive as an .xls file rather than XLIFF, and Load picks the
            // streamer for that extension.
            Assert.Equal(".xls", Path.GetExtension(path));
            var loaded = _cloud.Load(path);
            // The units keep the string keys, and the second one keeps its context. These are what
            // the test name says the upload matches each string by.
            Assert.Equal(new[] { "greeting", "save" }, loaded.TranslationUnits.Select(u => u.Key));
            Assert.Equal("menu", loaded.TranslationUnits[1].Context);
            Assert.Equal("Hallo Welt", loaded.TranslationUnits[0].Target.Views.Original.Text);

            await ChangeTargetAndSave(CloudType.TransifexCloud, file, path, "Hallo, Welt");
            Assert.Contains("\"translation\": \"Hallo, Welt\"", File.ReadAllText(_cloud.ServerFile("transifex", "demo", "strings.json")));
            Assert.Equal("Hallo, Welt", _cloud.Load(path).TranslationUnits[0].Target.Views.Original.Text);
        }

        [Fact]
        public async Task Phrase_round_trip_by_login_and_by_api_token()
        {
            var provider = _cloud.Provider(CloudType.MemsourceCloud);
            // Both sign-in ways must succeed on the same provider: an API token with
            // PreferApiTokenAuth set, then a user name, password and region.
            Assert.True(await provider.AuthentificationAsync(new CloudAuthParameter { ApiToken = "phrase-api-token", PreferApiTokenAuth = true }));
            Assert.True(await provider.AuthentificationAsync(new CloudAuthParameter { UserName = "pm-user", Password = "pm-password", Server = "us" }));

            var project = (await provider.GetProjectsAsync("Demo")).Single();
            var job = (await provider.GetFilesAsync(project)).Single();
            // The file listed for the project is a job, and its Id differs from the document name
            // it carries.
            Assert.Equal(new[] { "job-guide-de", "guide.docx", "en", "de" }, new[] { job.Id, job.Name, job.SourceLang, job.TargetLang });

            var path = await provider.DownloadFileAsync(job);
            await ChangeTargetAndSave(CloudType.MemsourceCloud, job, path, "Hallo, Welt");
            Assert.Contains("Hallo, Welt", File.ReadAllText(_cloud.ServerFile("phrase", "Demo", "guide.docx.xliff")));
        }

        [Fact]
        public async Task A_wrong_key_gives_each_providers_failure()
        {
            // Crowdin and Phrase report a wrong key by returning false.
            Assert.False(await _cloud.Provider(CloudType.CrowdinCloud).AuthentificationAsync(new CloudAuthParameter { AccountKey = "wrong" }));
            Assert.False(await _cloud.Provider(CloudType.MemsourceCloud).AuthentificationAsync(new CloudAuthParameter { UserName = "pm-user", Password = "wrong" }));

            // Smartcat throws instead, with a message that names all three settings to check.
            var smartcat = await Assert.ThrowsAsync<Exception>(() => _cloud.Provider(CloudType.SmartcatCloud).AuthentificationAsync(new CloudAuthParameter { UserName = "account-id", Password = "wrong" }));
            Assert.Equal("Authentication failed. Please verify your Account ID, API Key and Server region.", smartcat.Message);

            // Transifex signs in without a request; the wrong password shows on the first call.
            var transifex = _cloud.Provider(CloudType.TransifexCloud);
            await transifex.AuthentificationAsync(new CloudAuthParameter { UserName = "tx-user", Password = "wrong" });
            var error = await Assert.ThrowsAsync<Exception>(() => transifex.GetProjectAsync("demo"));
            // The error is the server's authentication failure, prefixed with Messages.ProjectFail
            // and the project ID.
            Assert.Equal($"{Messages.ProjectFail}, project ID: demo: Authentication failed. Please check your credentials.", error.Message);
        }

        [Fact]
        public void A_port_in_an_error_message_is_not_read_as_a_status()
        {
            // A connection failure counts as transient even though its message has 443 after a
            // colon, which must not be taken for a status code.
            Assert.True(HttpRetryHelper.IsTransientError(new HttpRequestException("Unable to connect to api.crowdin.com:443")));
            Assert.True(HttpRetryHelper.IsTransientError(new HttpRequestException("Response status code does not indicate success: 503 (Service Unavailable).")));
            // A 503 status counts as transient, while a 404 does not.
            Assert.False(HttpRetryHelper.IsTransientError(new HttpRequestException("Response status code does not indicate success: 404 (Not Found).")));
        }
    }
}
