/*
 * Stores and reads a single string key in the Windows registry through IRegistryUtility. It uses a
 * fixed subkey under the current-user hive, so each Windows account keeps its own value.
 */
using System.ComponentModel.Composition;
using Microsoft.Win32;
using Soltenor.Utilities.Registry;

namespace Soltenor.Utilities.Storages
{
	[Export(typeof(IKeyStorage))]
	internal class KeyStorage : IKeyStorage
	{
		private readonly IRegistryUtility _registryUtility;
		private const string KeySubKey = @"Software\Dorvilio\Soltenor\Key";

		[ImportingConstructor]
		public KeyStorage(IRegistryUtility registryUtility)
		{
			_registryUtility = registryUtility;
		}

		public string GetKey()
		{
			return _registryUtility.GetValue<string>(RegistryHive.CurrentUser, KeySubKey);
		}

		public void SetKey(string value)
		{
			_registryUtility.SetValue(RegistryHive.CurrentUser, KeySubKey, value);
		}
	}
}
