/*
 * Reports host details through MEF: OS name and bitness, user, machine name and id, and whether
 * Word is installed. The OS name is resolved once per process and kept in static state shared by
 * all instances under OsSync. It comes from memory first, then from a per-user registry cache that
 * is valid only while its stamp (build, update revision and edition) matches, then from the
 * registry ProductName, and last from the kernel version. Only when both caches miss does a single
 * background WMI probe start; it may later replace the name and write the cache.
 */
using System;
using System.ComponentModel.Composition;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Soltenor.Utilities.Registry;
using Soltenor.Utilities.System;

namespace Soltenor.Utilities.Enviroments
{
    [Export(typeof(IEnviromentUtility))]
    internal class EnviromentUtility : IEnviromentUtility
    {
        /// <summary>
        /// IsWordNewerThan2010 needs a major version strictly above this, so 14 itself counts as
        /// not newer.
        /// </summary>
        private const int Word2010Version = 14;
        private const string WordRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe";
        private const string CryptographyKey = @"SOFTWARE\Microsoft\Cryptography";
        /// <summary>
        /// Fallback used when MachineGuid is missing, so GetMachineId still returns an id followed
        /// by the host name.
        /// </summary>
        private const string DefaultHardwareId = "0000-1111-2222-3333-4444-5555-6666-7777";

        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        private const string WindowsName = "Windows";
        private const string Windows10Name = "Windows 10";
        private const string Windows11Name = "Windows 11";
        /// <summary>
        /// For workstations, builds at or above this count as Windows 11 in both the registry path
        /// and the kernel-version path.
        /// </summary>
        private const int Windows11FirstBuild = 22000;

        // Product type for workstations (VER_NT_WORKSTATION), used by RtlGetVersion.
        private const byte VerNtWorkstation = 1;

        /// <summary>
        /// Mirrors the native OSVERSIONINFOEXW layout passed to RtlGetVersion. The sequential
        /// Unicode layout makes CsdVersion an inline buffer of 128 wide chars, and the size field
        /// must hold the marshalled size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OsVersionInfoEx
        {
            public int OsVersionInfoSize;
            public int MajorVersion;
            public int MinorVersion;
            public int BuildNumber;
            public int PlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string CsdVersion;
            public ushort ServicePackMajor;
            public ushort ServicePackMinor;
            public ushort SuiteMask;
            public byte ProductType;
            public byte Reserved;
        }

        /// <summary>
        /// Returns an NTSTATUS code; zero means the struct was filled in.
        /// </summary>
        [DllImport("ntdll.dll", SetLastError = false)]
        private static extern int RtlGetVersion(ref OsVersionInfoEx versionInfo);

        private static readonly object OsSync = new object();
        /// <summary>
        /// Process-wide cached name, null until the first GetOs. It is read and written under
        /// OsSync, including by the background task.
        /// </summary>
        private static string _osName;

        // The WMI caption probe can be slow on some systems, so it only runs in a background task - never on the caller's thread.
        private const string OsNameCacheKey = @"Software\Dorvilio\Soltenor\OsName";

        /// <summary>
        /// Holds 0 or 1. Interlocked.Exchange flips it so the WMI probe starts at most once per
        /// process; it is never reset, even if the probe fails.
        /// </summary>
        private static int _wmiDetectionStarted;

        private readonly IRegistryUtility _registryUtility;

        private readonly ISystemUtils _systemUtils;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="registryUtility">
        /// The registry utility.
        /// </param>
        /// <param name="systemUtils">
        /// The system utils.
        /// </param>
        [ImportingConstructor]
        public EnviromentUtility(IRegistryUtility registryUtility, ISystemUtils systemUtils)
        {
            _registryUtility = registryUtility;
            _systemUtils = systemUtils;
        }

        public string GetOs()
        {
            // Declared outside the lock so the stamp computed inside can be passed to
            // StartWmiDetection after the lock is released.
            string stamp;
            lock (OsSync)
            {
                if (_osName != null)
                {
                    return _osName;
                }

                stamp = GetOsStamp();
                // A hit in the registry cache returns without starting WMI, so the background
                // probe runs only when both caches miss.
                _osName = ReadCachedOsName(stamp);
                if (_osName != null)
                {
                    return _osName;
                }

                // GetOsFromVersion never returns null, so _osName is set from here on and later
                // calls take the fast path.
                _osName = GetOsFromRegistry() ?? GetOsFromVersion();
            }

            // On a cache miss the caller gets the registry answer now, WMI refines it in the background.
            StartWmiDetection(stamp);
            // This read is outside the lock, so it may already be the WMI name if the background
            // task finished first.
            return _osName;
        }

        public string GetOsBits()
        {
            // Reflects the OS, not the process: a 32-bit process on 64-bit Windows still gets x64.
            if (!Environment.Is64BitOperatingSystem)
            {
                return "x86";
            }

            return "x64";
        }

        public string GetUserName()
        {
            return Environment.UserName;
        }

        public string GetMachineName()
        {
            // Upper-cased with the current culture so the suffix in GetMachineId does not depend
            // on how the host name is cased.
            return Dns.GetHostName().ToUpper();
        }

        public bool IsWordInstalled
        {
            get
            {
                // Installed means the App Paths default value is non-empty; the file it names is
                // not checked.
                return !string.IsNullOrEmpty(_registryUtility.GetValue<string>(RegistryHive.LocalMachine, WordRegistryKey));
            }
        }

        public bool IsWordNewerThan2010
        {
            get
            {
                var path = _registryUtility.GetValue<string>(RegistryHive.LocalMachine, WordRegistryKey);
                var wordMajorVersion = _systemUtils.FileVersionInfo.GetFileMajorVersion(path);
                return wordMajorVersion > Word2010Version;
            }
        }

        public bool Is64BitProcess
        {
            get
            {
                return Environment.Is64BitProcess;
            }
        }

        public string GetMachineId()
        {
            // The result is the MachineGuid (or the fallback) and the upper-cased host name joined
            // by an underscore.
            string id = _registryUtility.GetValue<string>(RegistryHive.LocalMachine, CryptographyKey, "MachineGuid") ?? DefaultHardwareId;
            var name = GetMachineName();
            return $"{id}_{name}";
        }

        /// <summary>
        /// The cache value is the stamp, a bar, then the name. For example, with stamp
        /// 22631.2861|Professional, a cached value of 22631.2861|Professional|Windows 11 Pro gives
        /// Windows 11 Pro. A null stamp skips the cache, and a value with nothing after the prefix
        /// is rejected.
        /// </summary>
        private string ReadCachedOsName(string stamp)
        {
            // Stamp-prefixed value: stale after a feature update / reinstall, which changes the stamp and forces a fresh probe.
            if (stamp == null)
            {
                return null;
            }

            var cached = _registryUtility.GetValue<string>(RegistryHive.CurrentUser, OsNameCacheKey);
            var prefix = stamp + "|";
            return cached != null && cached.StartsWith(prefix, StringComparison.Ordinal) && cached.Length > prefix.Length ? cached.Substring(prefix.Length) : null;
        }

        private void StartWmiDetection(string stamp)
        {
            // Exchange returns the previous value, so only the very first caller sees 0 and goes
            // on.
            if (Interlocked.Exchange(ref _wmiDetectionStarted, 1) != 0)
            {
                return;
            }

            // Runs on the thread pool; any exception is swallowed and the current name stays.
            Task.Run(() =>
                     {
                         try
                         {
                             var refined = GetOsFromWmi();
                             if (refined == null)
                             {
                                 return;
                             }

                             // Overwrites whatever the registry or version path stored, under the
                             // same lock GetOs uses.
                             lock (OsSync)
                             {
                                 _osName = refined;
                             }

                             // Without a stamp a stored value could never be validated later, so
                             // nothing is persisted.
                             if (stamp != null)
                             {
                                 _registryUtility.SetValue(RegistryHive.CurrentUser, OsNameCacheKey, stamp + "|" + refined);
                             }
                         }
                         catch (Exception)
                         {
                             // Keep the registry-built name; nothing to do.
                         }
                     });
        }

        /// <summary>
        /// Builds CurrentBuild.UBR|EditionID, for example 22631.2861|Professional. A missing UBR
        /// gives 22631.|Professional, because a null value concatenates as empty. A missing
        /// CurrentBuild or any registry error yields null.
        /// </summary>
        private static string GetOsStamp()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(CurrentVersionKey))
                {
                    var build = key?.GetValue("CurrentBuild") as string;
                    if (string.IsNullOrEmpty(build))
                    {
                        return null;
                    }

                    // UBR raises on cumulative updates, EditionID covers edition swaps - either change forces a re-probe.
                    return build + "." + key.GetValue("UBR") + "|" + key.GetValue("EditionID");
                }
            }
            catch (Exception)
            {
                return null; // No stamp: the cache is bypassed.
            }
        }

        private static string GetOsFromWmi()
        {
            // The WMI caption names Windows 11 correctly, unlike the registry ProductName;
            // anything before "Windows" in the caption is trimmed off.
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                using (var results = searcher.Get())
                {
                    foreach (ManagementBaseObject result in results)
                    {
                        var caption = result["Caption"]?.ToString().Trim();
                        if (!string.IsNullOrEmpty(caption))
                        {
                            var windowsIndex = caption.IndexOf(WindowsName, StringComparison.OrdinalIgnoreCase);
                            // An index of 0 or -1 keeps the whole caption. For example, Microsoft
                            // Windows 11 Pro becomes Windows 11 Pro.
                            return windowsIndex > 0 ? caption.Substring(windowsIndex) : caption;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Fall through to the registry-based name.
            }

            // Reached when no caption is non-empty or WMI throws; the caller then keeps the
            // current name.
            return null;
        }

        private static string GetOsFromRegistry()
        {
            try
            {
                // ProductName still says "Windows 10 ..." on Windows 11, so the build number decides.
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(CurrentVersionKey))
                {
                    var productName = (key?.GetValue("ProductName") as string)?.Trim();
                    if (string.IsNullOrEmpty(productName))
                    {
                        return null;
                    }

                    // For example, ProductName Windows 10 Pro with CurrentBuild 22631 becomes
                    // Windows 11 Pro. A lower or non-numeric build leaves the name unchanged, and
                    // a missing key, empty name or any error gives null.
                    if (productName.StartsWith(Windows10Name, StringComparison.OrdinalIgnoreCase) &&
                        int.TryParse(key.GetValue("CurrentBuild") as string, out var build) && build >= Windows11FirstBuild)
                    {
                        return Windows11Name + productName.Substring(Windows10Name.Length);
                    }

                    return productName;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string GetOsFromVersion()
        {
            // Last-resort name built from the kernel version reported by RtlGetVersion.
            var version = Environment.OSVersion.Version;
            // Defaults to workstation when RtlGetVersion fails, so a server then gets client
            // names.
            var isWorkstation = true;
            try
            {
                // RtlGetVersion reads the size field to tell which struct it was given, so the
                // field is set first.
                var versionInfoEx = new OsVersionInfoEx { OsVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfoEx)) };
                if (RtlGetVersion(ref versionInfoEx) == 0)
                {
                    version = new Version(versionInfoEx.MajorVersion, versionInfoEx.MinorVersion, versionInfoEx.BuildNumber);
                    // Any product type other than workstation is treated as a server.
                    isWorkstation = versionInfoEx.ProductType == VerNtWorkstation;
                }
            }
            catch (Exception)
            {
                // Keep the Environment.OSVersion.Version reading when the raw probe is not available.
            }

            // Versions with no matching rule become a name built from major, minor and build, for
            // example Windows 6.0.6002.
            return GetOsNameByVersion(version, isWorkstation) ?? "Windows " + version.ToString(3);
        }

        /// <summary>
        /// Maps version and product type to a name, or null when no rule matches. For example,
        /// server 10.0.20348 gives Windows Server 2022, and server 10.0.10240 gives null.
        /// </summary>
        private static string GetOsNameByVersion(Version version, bool isWorkstation)
        {
            if (version.Major == 10 && version.Minor == 0)
            {
                // Windows 10 and 11 share Major.Minor 10.0, only the client/server split and the build tell them apart.
                if (isWorkstation)
                {
                    // For example, 10.0.19045 gives Windows 10 and 10.0.22631 gives Windows 11.
                    return version.Build >= Windows11FirstBuild ? Windows11Name : Windows10Name;
                }

                // Thresholds are checked from highest down; testing 14393 first would label every
                // later server as 2016.
                if (version.Build >= 26100)
                {
                    return "Windows Server 2025";
                }

                if (version.Build >= 20348)
                {
                    return "Windows Server 2022";
                }

                if (version.Build >= 17763)
                {
                    return "Windows Server 2019";
                }

                if (version.Build >= 14393)
                {
                    return "Windows Server 2016";
                }
            }
            else if (version.Major == 6)
            {
                // Minor versions other than 1 to 3 fall through to null.
                switch (version.Minor)
                {
                    case 3:
                        return isWorkstation ? "Windows 8.1" : "Windows Server 2012 R2";
                    case 2:
                        return isWorkstation ? "Windows 8" : "Windows Server 2012";
                    case 1:
                        return isWorkstation ? "Windows 7" : "Windows Server 2008 R2";
                }
            }

            return null;
        }
    }
}
