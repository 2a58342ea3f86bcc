using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Tasks;
using Soltenor.Presentation.Projects.Packages.Interfaces;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Presentation
{
    /// <summary>
    /// A project package holds the settings, the files and the error states. The settings part
    /// cannot run here: writing a profile stamps the version kept in the user settings, which hold
    /// the main window's WPF state (Mono lacks WPF), and reading one asks the licence (the protector
    /// is not on this machine). So the files and error-states parts are saved and loaded as the
    /// package does it, part by part.
    /// </summary>
    [Collection("Core")]
    public class ProjectTests
    {
        [Fact]
        public async Task AProjectKeepsItsFilesAndTheStatesOfTheirErrors()
        {
            using (var c = new ScopedComposition("presentation"))
            {
                var files = c.Get<IBlFileService>();
                var states = c.Get<IErrorStateService>();
                var path = c.PathOf("sample.xlf");
                // Refused by its storage here (no licence protector), the file is still listed.
                await files.AddFileAsync(path);
                var state = new ErrorState(ErrorKind.Formal.Omissions.EmptyTargetSegment.Id, path, 1);
                states.ChangeState(state, true);
                states.ChangeState(state, "checked with the client");
                var parts = c.Get<IPackagePartServiceFactory>().GetParts().Where(p => p.Uri != "/settings.json").ToList();
                var project = c.PathOf("job.vproj");
                var saved = await Task.WhenAll(parts.Select(p => p.SaveAsync(project)));

                files.RemoveAllFiles();
                states.Unload();
                Assert.Empty(files.GetAllFiles());
                Assert.Null(states.GetInfo(state));
                foreach (var part in parts)
                    await part.LoadAsync(saved.Single(s => s.Uri == part.Uri).Data, project, new TaskCriteria());

                Assert.Equal(path, Assert.Single(files.GetAllFiles()).FullName);
                Assert.True(states.GetInfo(state).IsIgnored);
                Assert.Equal("checked with the client", states.GetInfo(state).Comment);
                files.RemoveAllFiles();
                states.Unload();
            }
        }
    }
}
