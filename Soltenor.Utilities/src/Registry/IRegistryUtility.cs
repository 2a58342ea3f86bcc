/*
 * Reads typed values from the Windows registry and writes and deletes values there, each addressed
 * by hive and name.
 */
using Microsoft.Win32;

namespace Soltenor.Utilities.Registry
{
    public interface IRegistryUtility
    {
        T GetValue<T>(RegistryHive registryHive, string name, string value);
        T GetValue<T>(RegistryHive registryHive, string name);
        void SetValue(RegistryHive registryHive, string name, object value);
        void DeleteValue(RegistryHive registryHive, string name);
    }
}
