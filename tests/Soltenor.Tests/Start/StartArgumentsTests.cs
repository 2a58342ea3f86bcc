/*
 * Tests StartArguments.Parse on command lines built by the plug-in's private CreateArguments,
 * which is reached by reflection, and on malformed lines that must throw CommandLineException.
 * PluginCommandLine splits the built string into arguments, so Parse receives separate tokens, as
 * a started process would.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Soltenor.Core.Exceptions;
using Soltenor.Plugin.Services;
using Xunit;

namespace Soltenor.Tests.Start
{
    public class StartArgumentsTests
    {
        /// <summary>The command line as the Trados plug-in builds it, split as Windows splits a command line.</summary>
        private static string[] PluginCommandLine(string[] paths, string profile, bool startCheck)
        {
            var create = typeof(ProcessPluginService).GetMethod("CreateArguments", BindingFlags.NonPublic | BindingFlags.Static);
            var line = (string)create.Invoke(null, new object[] { paths, profile, startCheck });
            // A token is a run of quoted chunks and characters that are neither spaces nor quotes,
            // and its quotes are then removed. A path such as "C:\Studio Projects\a.sdlxliff"
            // therefore stays one argument.
            return Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToArray();
        }

        [Fact]
        public void PluginCommandLineGivesFilesProfileAndCheck()
        {
            // The paths and the profile hold spaces, which tests that they survive the quoting and
            // the split.
            var args = PluginCommandLine(new[] { @"C:\Studio Projects\a.sdlxliff", @"C:\b.sdlxliff" }, @"C:\My Profiles\qa.vprofile", true);

            var start = StartArguments.Parse(args);

            Assert.Equal(new[] { @"C:\Studio Projects\a.sdlxliff", @"C:\b.sdlxliff" }, start.Files);
            Assert.Equal(@"C:\My Profiles\qa.vprofile", start.Profile);
            Assert.True(start.StartCheck);
            Assert.True(start.IsPlugin);
        }

        [Fact]
        public void PluginCommandLineWithoutCheckOrProfile()
        {
            // A null profile and a false check must give no profile and no check request.
            var start = StartArguments.Parse(PluginCommandLine(new[] { "/tmp/x.xlf" }, null, false));

            Assert.Equal(new[] { "/tmp/x.xlf" }, start.Files);
            Assert.Null(start.Profile);
            Assert.False(start.StartCheck);
        }

        [Fact]
        public void RestartLineGivesThePredecessor()
        {
            Assert.Equal(4242, StartArguments.Parse(new[] { "-waitpid", "4242" }).WaitPid);
        }

        /// <summary>
        /// Each line must throw. The cases include -files with no path after it, a -waitpid that is
        /// not a number, and a bare path with no option before it.
        /// </summary>
        [Theory]
        [InlineData("-files")]
        [InlineData("-files", "a.xlf", "-plugin", "yes")]
        [InlineData("-waitpid", "x")]
        [InlineData("-files", "a.xlf", "-report")]
        [InlineData("a.xlf")]
        public void MalformedCommandLineRaisesCommandLineException(params string[] args)
        {
            Assert.Throws<CommandLineException>(() => StartArguments.Parse(args));
        }
    }
}
