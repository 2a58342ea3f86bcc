using Microsoft.Win32;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Services
{
	public class RegistryPluginService : IRegistryPluginService
	{
		private static IRegistryPluginService _instance;

		public static IRegistryPluginService Instance =>
			_instance ?? (_instance = new RegistryPluginService());

		private RegistryPluginService()
		{
			
		}

		/// <summary>
		/// The data folder is read per user, while the install folder comes from the machine-wide
		/// hive.
		/// </summary>
		public string GetSoltenorApplicationDataPath()
		{
			const string RegistryPath = @"Software\Dorvilio\Soltenor";
			return GetValue(RegistryHive.CurrentUser, RegistryPath, null);
		}

		public string GetSoltenorInstallationPath()
		{
			const string RegistryPath = @"Software\Dorvilio\Soltenor";
			return GetValue(RegistryHive.LocalMachine, RegistryPath, null);
		}

		public bool IsSoltenorInstalled()
		{
			return !string.IsNullOrEmpty(GetSoltenorInstallationPath());
		}
		
		/// <summary>
		/// Gets the registry value from the specified registry key.
		/// </summary>
		/// <param name="registryHive">The registry hive.</param>
		/// <param name="name">The registry key path.</param>
		/// <param name="value"> The value. </param>
		/// <returns>The registry value or null if not found.</returns>
		private static string GetValue(RegistryHive registryHive, string name, string value)
		{
			// Tries the 64-bit view first, then the 32-bit one, so the key is found whichever view
			// it was written to.
			var registrySubKey =
				RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64).OpenSubKey(name) ??
				RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry32).OpenSubKey(name);

			// A null value name reads the key's default value; a missing key or value gives null.
			return (string) registrySubKey?.GetValue(value);
		}
	}
}
