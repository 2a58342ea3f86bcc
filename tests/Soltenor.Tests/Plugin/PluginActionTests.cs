/*
 * Runs the plug-in's ribbon and context-menu actions against Studio's controllers and checks the
 * command line each one starts Soltenor.exe with. The constructor writes a shell script that
 * records its arguments into a temporary folder. It then points the default value of one registry
 * key under both LocalMachine and CurrentUser at that folder. Dispose restores the old values and
 * deletes the folder. Click runs an action and polls for the script's output file. Recent profiles
 * are checked both in memory and in the list file under Profiles.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Sdl.Core.Globalization;
using Sdl.Desktop.IntegrationApi;
using Sdl.ProjectAutomation.Core;
using Sdl.ProjectAutomation.FileBased;
using Sdl.TranslationStudioAutomation.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi.Internal;
using Soltenor.Plugin.ContextMenus;
using Soltenor.Plugin.Ribbon.Actions.Editor;
using Soltenor.Plugin.Ribbon.Actions.Files;
using Soltenor.Plugin.Ribbon.Actions.Projects;
using Soltenor.Plugin.Services;
using Xunit;

namespace Soltenor.Tests.Plugin
{
    // Studio's part: the plug-in's actions run against the Studio stand-in. Soltenor.exe, found through the
    // registry key the plug-in reads, is here a script that records the arguments it was started with.
    public class PluginActionTests : IDisposable
    {
        private const string Key = @"Software\Dorvilio\Soltenor";
        /// <summary>
        /// A folder named by a new GUID for each instance keeps one test's script output apart from
        /// another's.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "soltenor-plugin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The previous registry defaults, kept so Dispose can put them back; null means the key
        /// had no default value.
        /// </summary>
        private readonly object _installDir, _dataDir;

        private static FilesController Files => ApplicationHost<SdlTradosStudioApplication>.Application.GetController<FilesController>();
        private static EditorController Editor => ApplicationHost<SdlTradosStudioApplication>.Application.GetController<EditorController>();

        public PluginActionTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "Profiles"));
            var exe = D("Soltenor.exe");
            // The script writes each argument on its own line to a .tmp file and then renames it
            // to .args, so the .args file only appears when complete and Click cannot read it
            // half-written.
            File.WriteAllText(exe, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"\n");
            // Without the execute bit the script could not be started; WaitForExit makes sure the
            // mode is set before any action runs.
            Process.Start("chmod", $"+x \"{exe}\"").WaitForExit();
            _installDir = SetDefault(Registry.LocalMachine, _dir);
            _dataDir = SetDefault(Registry.CurrentUser, _dir);
        }

        public void Dispose()
        {
            SetDefault(Registry.LocalMachine, _installDir);
            SetDefault(Registry.CurrentUser, _dataDir);
            Directory.Delete(_dir, true);
        }

        private static object SetDefault(RegistryKey hive, object value)
        {
            using (var key = hive.CreateSubKey(Key))
            {
                var old = key.GetValue(null);
                // A null value deletes the default value instead of writing null, which restores a
                // key that had none; the false argument allows the value to be absent already.
                if (value == null) key.DeleteValue("", false); else key.SetValue(null, value);
                return old;
            }
        }

        private string D(params string[] names) => Path.Combine(new[] { _dir }.Concat(names).ToArray());

        // Clicks the action and returns the arguments Soltenor.exe was started with, or null if it was not started.
        private string[] Click(Type action, int waitMs = 5000)
        {
            ((AbstractAction)Activator.CreateInstance(action)).Run();
            var args = D("Soltenor.exe.args");
            // Polls every 50 ms until the file exists or waitMs is spent; with the default 5000
            // that is at most 100 checks.
            for (var waited = 0; waited < waitMs && !File.Exists(args); waited += 50) Thread.Sleep(50);
            return File.Exists(args) ? File.ReadAllLines(args) : null;
        }

        // The plug-in sends -files "a"?"b" [-startcheck] -plugin True [-profile "p"]; Soltenor.exe reads it as these arguments.
        [Theory]
        [InlineData(typeof(CheckWithDefaultProfileActionInFiles), "-files|{d}/a b.sdlxliff?{d}/b.sdlxliff|-startcheck|-plugin|True")]
        [InlineData(typeof(RunSelectedFilesActionInFiles), "-files|{d}/a b.sdlxliff?{d}/b.sdlxliff|-plugin|True")]
        [InlineData(typeof(CheckWithLastProfileActionInProjects), "-files|{d}/P/de-DE?{d}/P/fr-FR|-startcheck|-plugin|True|-profile|{d}/Strict.vprofile")]
        [InlineData(typeof(ProjectContextMenu), "-files|{d}/P/de-DE?{d}/P/fr-FR|-plugin|True")]
        [InlineData(typeof(CheckWithLastProfileActionInEditor), "-files|{d}/e.sdlxliff?{d}/f.sdlxliff|-startcheck|-plugin|True|-profile|{d}/Strict.vprofile")]
        public void ActionStartsSoltenorWithItsRule(Type action, string expected)
        {
            Files.SelectedFiles = new[] { new ProjectFile(D("a b.sdlxliff")), new ProjectFile(D("b.sdlxliff")) };
            Files.CurrentProject = new FileBasedProject(new ProjectInfo
                { LocalProjectFolder = D("P"), TargetLanguages = new[] { new Language("de-DE"), new Language("fr-FR") } });
            Editor.Open(new Document(new ProjectFile(D("e.sdlxliff"))));
            Editor.Open(new Document(new ProjectFile(D("f.sdlxliff"))));
            ProfilePluginService.Instance.UpdateRecentProfile(D("Strict.vprofile"));

            // Splitting the expected text on | gives the argument array, with {d} replaced by the
            // temporary folder first.
            Assert.Equal(expected.Replace("{d}", _dir).Split('|'), Click(action));
            Assert.Empty(Editor.GetDocuments()); // every files rule saves and closes the open documents first
        }

        [Fact]
        public void NoFilesStartNothing()
        {
            Files.SelectedFiles = new ProjectFile[0];
            // The 1000 ms wait bounds the time spent waiting for output that should never appear;
            // null means Soltenor.exe was not started.
            Assert.Null(Click(typeof(CheckWithDefaultProfileActionInFiles), 1000));
        }

        [Fact]
        public void RecentProfilesKeepFiveNewestFirst()
        {
            foreach (var name in new[] { "1", "2", "3", "4", "5", "6", "3" })
                ProfilePluginService.Instance.UpdateRecentProfile(D(name + ".vprofile"));

            // Seven updates with 3 repeated: the second 3 moves to the front instead of appearing
            // twice, and only five are kept, so 1, the oldest, drops out.
            var expected = new[] { "3", "6", "5", "4", "2" }.Select(name => D(name + ".vprofile")).ToArray();
            Assert.Equal(expected, ProfilePluginService.Instance.GetRecentProfiles());
            Assert.Equal(expected, File.ReadAllLines(D("Profiles", "recent.vlist")));
        }
    }
}
