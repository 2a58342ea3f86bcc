/*
 * Reads a named or default registry value and writes or deletes a key's default value. Lookups try
 * the 64-bit registry view first and the 32-bit view second. Reads accept any hive, but writes are
 * refused outside HKEY_CURRENT_USER. Security and access-denied errors are logged through
 * CrashFileLogger and swallowed, so reads return default(T) and writes and deletes silently do
 * nothing. The class is exported through MEF as IRegistryUtility.
 */
namespace Soltenor.Utilities.Registry
{
    using global::System;
    using global::System.ComponentModel.Composition;
    using global::System.Security;
    using Microsoft.Win32;
    using Soltenor.Utilities.Logs;

    [Export(typeof(IRegistryUtility))]
    internal class RegistryUtility : IRegistryUtility
    {
        public T GetValue<T>(RegistryHive registryHive, string name, string value)
        {
            try
            {
                using (var key = GetKey(registryHive, name, false))
                {
                    var stored = key?.GetValue(value);
                    // A missing key or value gives default(T). A stored value of another type
                    // throws an uncaught InvalidCastException; for example, a DWORD comes back as
                    // a boxed int, so GetValue<long> throws.
                    return stored == null ? default(T) : (T)stored;
                }
            }
            catch (SecurityException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.GetValue");
                return default(T);
            }
            catch (UnauthorizedAccessException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.GetValue");
                return default(T);
            }
        }

        public T GetValue<T>(RegistryHive registryHive, string name)
        {
            // A null value name selects the key's default value.
            return this.GetValue<T>(registryHive, name, null);
        }

        public void SetValue(RegistryHive registryHive, string name, object value)
        {
            // This check sits outside the try, so the ArgumentException reaches the caller instead
            // of being logged.
            if (registryHive != RegistryHive.CurrentUser)
            {
                throw new ArgumentException("Application can't access for writing in the registry hive different from HKCU");
            }

            try
            {
                // Opens the key writable if it exists in either view and otherwise creates it. The
                // null name passed to SetValue writes the default value.
                using (var key = GetKey(registryHive, name, true) ?? CreateKey(registryHive, name))
                {
                    key?.SetValue(null, value);
                }
            }
            catch (SecurityException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.SetValue");
            }
            catch (UnauthorizedAccessException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.SetValue");
            }
        }

        public void DeleteValue(RegistryHive registryHive, string name)
        {
            try
            {
                using (var key = GetKey(registryHive, name, true))
                {
                    // DeleteValue throws when the value does not exist, so the default value is
                    // deleted only when it is present.
                    if (key != null && key.GetValue(null) != null)
                    {
                        // "" names the default value on every runtime; Mono refuses null.
                        key.DeleteValue(string.Empty);
                    }
                }
            }
            catch (SecurityException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.DeleteValue");
            }
            catch (UnauthorizedAccessException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.DeleteValue");
            }
        }

        private static RegistryKey GetKey(RegistryHive registryHive, string name, bool writable)
        {
            try
            {
                    // The 32-bit view is tried only when the 64-bit view lacks the subkey; on a
                    // 32-bit OS, both views address the same registry.
                    return RegistryKey
                              .OpenBaseKey(registryHive, RegistryView.Registry64)
                              .OpenSubKey(name, writable)
                   ?? RegistryKey
                          .OpenBaseKey(registryHive, RegistryView.Registry32)
                          .OpenSubKey(name, writable);
            }
            catch (SecurityException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.GetKey");
                return null;
            }

            catch (UnauthorizedAccessException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.GetKey");
                return null;
            }
        }

        private static RegistryKey CreateKey(RegistryHive registryHive, string name)
        {
            try
            {
                // CreateSubKey also opens an existing subkey, so this covers a key that GetKey
                // could not open writable and returned as null.
                return RegistryKey
                           .OpenBaseKey(registryHive, RegistryView.Registry64)
                           .CreateSubKey(name, RegistryKeyPermissionCheck.ReadWriteSubTree)
                    ?? RegistryKey
                           .OpenBaseKey(registryHive, RegistryView.Registry32)
                           .CreateSubKey(name, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch (SecurityException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.CreateKey");
                return null;
            }

            catch (UnauthorizedAccessException exception)
            {
                CrashFileLogger.LogToFile(exception, "RegistryUtility.CreateKey");
                return null;
            }
        }
    }
}
