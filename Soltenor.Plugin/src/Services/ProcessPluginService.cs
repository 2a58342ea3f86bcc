using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Services
{
	public class ProcessPluginService : IProcessPluginService
	{
		private readonly IRegistryPluginService _registryPluginService;
		
		private static IProcessPluginService _instance;
		
		public static IProcessPluginService Instance => _instance ?? (_instance = new ProcessPluginService());

		private ProcessPluginService()
		{
			_registryPluginService = RegistryPluginService.Instance;
		}
		
		/// <summary>
		/// Starts the tool without waiting for it to exit; no result comes back to the plugin.
		/// </summary>
		public void RunSoltenor(IEnumerable<string> paths, string profilePath, bool startCheck)
		{
			// Nothing to check: the tool is not started.
			paths = paths.ToList();
			if (!paths.Any())
			{
				return;
			}

			// Path.Combine throws when no install path is registered, so nothing is started in
			// that case.
			var applicationEntryPath = GetApplicationEntryPath();
			var arguments = CreateArguments(paths, profilePath, startCheck);
			Process.Start(applicationEntryPath, arguments);
		}

		/// <summary>
		/// Gets Soltenor installation path from registry and creates
		/// path to the application's 'Soltenor.exe'
		/// </summary>
		/// <returns>The path to 'Soltenor.exe'.</returns>
		private string GetApplicationEntryPath()
		{
			return Path.Combine(_registryPluginService.GetSoltenorInstallationPath(), "Soltenor.exe");
		}

		/// <summary>
		/// Creates all needed arguments to run the Soltenor application
		/// </summary>
		/// <param name="paths">The path collection to analyze.</param>
		/// <param name="profilePath">The profile path.</param>
		/// <param name="startCheck">
		/// Determines if the Soltenor should go directly to 'Check' tab
		/// before starting the quality check.
		/// </param>
		/// <returns>New created arguments.</returns>
		private static string CreateArguments(IEnumerable<string> paths, string profilePath, bool startCheck)
		{
			var files = paths.Select(WrappedArgument);
			// Each path is quoted and joined with '?', e.g. C:\a.xlf and C:\b.xlf with startCheck
			// give -files "C:\a.xlf"?"C:\b.xlf" -startcheck -plugin True.
			var argument =
				$"-files {string.Join("?", files)} {(startCheck ? "-startcheck" : string.Empty)} -plugin True";
			// A null or empty profile path adds no -profile switch at all.
			if (!string.IsNullOrEmpty(profilePath))
			{
				argument += $" -profile {WrappedArgument(profilePath)}";
			}
			
			return argument;
		}

		/// <summary>
		/// Puts quotation marks around the specified argument.
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <returns>New wrapped argument.</returns>
		private static string WrappedArgument(string argument)
		{
			return $"\"{argument}\"";
		}
	}
}
