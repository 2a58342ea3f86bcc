// Does Trados Studio's part for the Soltenor plug-in and no more: two files are selected in the Files view and the
// user clicks "Check with <last profile>"; the plug-in starts Soltenor.exe, found through the registry key it reads.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Sdl.Desktop.IntegrationApi;
using Sdl.ProjectAutomation.Core;
using Sdl.TranslationStudioAutomation.IntegrationApi;
using Sdl.TranslationStudioAutomation.IntegrationApi.Internal;
using Soltenor.Plugin.Ribbon.Actions.Files;

namespace PluginExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The installer's part: where Soltenor.exe lies (HKLM) and where it keeps its data (HKCU), with one recent
            // profile. Under Mono the registry is kept in files (/etc/mono/registry, ~/.mono/registry).
            var installDir = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            var dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Directory.CreateDirectory(Path.Combine(dataDir, "Profiles"));
            File.WriteAllText(Path.Combine(dataDir, "Profiles", "recent.vlist"), Path.Combine(dataDir, "Strict.vprofile"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Dorvilio\Soltenor")) key.SetValue(null, installDir);
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Dorvilio\Soltenor")) key.SetValue(null, dataDir);

            // Studio's part: the selection in the Files view, then a click on the plug-in's button.
            var filesController = ApplicationHost<SdlTradosStudioApplication>.Application.GetController<FilesController>();
            filesController.SelectedFiles = new[] { "a.sdlxliff", "b.sdlxliff" }
                .Select(name => new ProjectFile(Path.Combine(dataDir, name))).ToArray();
            AbstractAction action = new CheckWithLastProfileActionInFiles();
            Console.WriteLine($"Button \"{action.Text}\", enabled: {action.Enabled} (Soltenor.exe in {installDir})");
            action.Run();

            // What the plug-in started (the children of this process, read from /proc) and how it ended.
            var pids = Directory.GetDirectories("/proc/self/task")
                .SelectMany(task => File.ReadAllText(Path.Combine(task, "children")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(int.Parse).ToList();
            foreach (var pid in pids)
            {
                var child = Process.GetProcessById(pid);
                Console.WriteLine("Started: " + CommandLine(pid));
                child.WaitForExit();
                Console.WriteLine($"Soltenor.exe ended with exit code {child.ExitCode}");
            }
            return pids.Count == 1 ? 0 : 1;
        }

        // The child's command line once it has become Soltenor.exe (until then it is a copy of this process).
        private static string CommandLine(int pid)
        {
            for (var tries = 0; tries < 10000; tries++)
            {
                try
                {
                    var argv = File.ReadAllText($"/proc/{pid}/cmdline").TrimEnd('\0').Split('\0');
                    if (argv.Any(arg => arg.EndsWith("Soltenor.exe")))
                        return string.Join(" ", argv.Select(arg => arg.Contains(' ') ? $"\"{arg}\"" : arg));
                }
                catch (IOException) { break; }
            }
            return "Soltenor.exe (it ended before its command line could be read)";
        }
    }
}
