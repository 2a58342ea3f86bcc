/*
 * Wraps static System.IO, System.Diagnostics and System.Reflection calls in adapter classes, each
 * exported through MEF under its own interface. SystemUtils takes one adapter of each kind through
 * its importing constructor and exposes them as a single bundle. Most adapter members pass
 * straight through. FileAdapter.Create, ProcessAdapter.GetLocked and AssemblyAdapter add their own
 * steps. GetLocked opens a native Restart Manager session and always ends it once the session has
 * started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Soltenor.Utilities.WinApi;
using IOFile = System.IO.File;
using IOPath = System.IO.Path;
using IODirectory = System.IO.Directory;
using DiagProcess = System.Diagnostics.Process;
using DiagFileVersionInfo = System.Diagnostics.FileVersionInfo;

namespace Soltenor.Utilities.System
{
    [Export(typeof(ISystemUtils))]
    internal class SystemUtils : ISystemUtils
    {
        /// <summary>
        /// MEF fills each parameter from the container's exports, such as the adapters below, when
        /// it builds SystemUtils.
        /// </summary>
        [ImportingConstructor]
        public SystemUtils(IFile file, IProcess process, IPath path, IAssembly assembly, IDirectory directory, IFileVersionInfo fileVersionInfo)
        {
            File = file; Process = process; Path = path; Assembly = assembly; Directory = directory; FileVersionInfo = fileVersionInfo;
        }

        public IFile File { get; }
        public IProcess Process { get; }
        public IPath Path { get; }
        public IAssembly Assembly { get; }
        public IDirectory Directory { get; }
        public IFileVersionInfo FileVersionInfo { get; }
    }

    [Export(typeof(IFile))]
    internal class FileAdapter : IFile
    {
        public bool Exists(string path) => IOFile.Exists(path);
        public void Delete(string path) => IOFile.Delete(path);
        public void Copy(string source, string destination, bool overwrite = false) => IOFile.Copy(source, destination, overwrite);
        public void Move(string source, string destination) => IOFile.Move(source, destination);
        public void Replace(string source, string destination, string backup) => IOFile.Replace(source, destination, backup);

        public void Create(string path)
        {
            // For a bare name such as "a.txt", GetDirectoryName gives an empty string, so no
            // folder is created. CreateDirectory does nothing for a folder that already exists.
            var folder = IOPath.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                IODirectory.CreateDirectory(folder);
            if (!IOFile.Exists(path))
                IOFile.Create(path).Dispose();
        }

        public Stream OpenRead(string path) => IOFile.OpenRead(path);
        public byte[] ReadAllBytes(string path) => IOFile.ReadAllBytes(path);
        public string[] ReadAllLines(string path) => IOFile.ReadAllLines(path);
        public string ReadAllText(string path) => IOFile.ReadAllText(path);
        public void WriteAllBytes(string path, byte[] bytes) => IOFile.WriteAllBytes(path, bytes);
        public void WriteAllLines(string path, IEnumerable<string> lines) => IOFile.WriteAllLines(path, lines);
        public FileAttributes GetAttributes(string path) => IOFile.GetAttributes(path);
        public DateTime GetCreationTime(string path) => IOFile.GetCreationTime(path);
    }

    [Export(typeof(IPath))]
    internal class PathAdapter : IPath
    {
        public string GetExtension(string path) => IOPath.GetExtension(path);
        public string Combine(params string[] args) => IOPath.Combine(args);
        public string GetFileName(string path) => IOPath.GetFileName(path);
        public string GetFileNameWithoutExtension(string path) => IOPath.GetFileNameWithoutExtension(path);
        public string GetDirectory(string path) => IOPath.GetDirectoryName(path);
        public string GetTempFileName() => IOPath.GetTempFileName();
    }

    [Export(typeof(IDirectory))]
    internal class DirectoryAdapter : IDirectory
    {
        public bool Exists(string path) => IODirectory.Exists(path);
        public string[] GetFiles(string path) => IODirectory.GetFiles(path);
        public void Create(string path) => IODirectory.CreateDirectory(path);
        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption) => IODirectory.GetFiles(path, searchPattern, searchOption);
    }

    [Export(typeof(IProcess))]
    internal class ProcessAdapter : IProcess
    {
        /// <summary>
        /// Process.Start gives null when no new process was started, and that case is reported as
        /// false.
        /// </summary>
        public bool Start(ProcessStartInfo info) => DiagProcess.Start(info) != null;
        public bool Start(string path) => DiagProcess.Start(path) != null;

        /// <summary>
        /// Names of the processes holding the file, asked of the Restart Manager.
        /// </summary>
        public List<string> GetLocked(string path)
        {
            var result = new List<string>();
            uint handle;
            try
            {
                // A non-zero result means no session was opened. Then there is no handle to end,
                // which is why this call sits outside the try/finally below.
                if (WinApi.WinApi.RmStartSession(out handle, 0, Guid.NewGuid().ToString()) != 0)
                    return result;
            }
            catch (DllNotFoundException)
            {
                // This path is taken when the native library cannot be loaded; the caller gets an
                // empty list instead of an exception.
                return result;
            }

            try
            {
                uint needed, count = 0, reasons = WinApi.WinApi.RmRebootReasonNone;
                if (WinApi.WinApi.RmRegisterResources(handle, 1, new[] { path }, 0, null, 0, null) != 0)
                    return result;
                const int ErrorMoreData = 234;
                // The first call passes count 0 and no array to learn how many entries are needed.
                // Only ERROR_MORE_DATA (234) means some processes hold the file. A return of 0,
                // meaning none, or any error gives an empty list.
                if (WinApi.WinApi.RmGetList(handle, out needed, ref count, null, ref reasons) != ErrorMoreData)
                    return result;
                var infos = new WinApi.WinApi.RM_PROCESS_INFO[needed];
                // The array is sized from the first call's answer. If more processes appear before
                // the second call, that call fails and the result stays empty.
                count = needed;
                if (WinApi.WinApi.RmGetList(handle, out needed, ref count, infos, ref reasons) != 0)
                    return result;
                // The second call sets count to the number of entries it filled, so only those are
                // read.
                for (var i = 0; i < count; i++)
                {
                    // GetProcessById throws ArgumentException when the process has exited since
                    // the list was taken; such a process is skipped.
                    try { result.Add(DiagProcess.GetProcessById(infos[i].Process.dwProcessId).ProcessName); }
                    catch (ArgumentException) { }
                }
                return result;
            }
            finally
            {
                // This runs on every return after the session opened, including the early ones, so
                // the session is always released.
                WinApi.WinApi.RmEndSession(handle);
            }
        }
    }

    [Export(typeof(IAssembly))]
    internal class AssemblyAdapter : IAssembly
    {
        /// <summary>
        /// GetEntryAssembly is null when the process was not started from a managed executable. In
        /// that case this library's own assembly is used.
        /// </summary>
        private static Assembly Entry => global::System.Reflection.Assembly.GetEntryAssembly() ?? typeof(AssemblyAdapter).Assembly;

        public Version Version => Entry.GetName().Version;
        public string VersionString => Version.ToString();
        public string ShortVersionString => Version.ToString(2);
        /// <summary>
        /// Null when the assembly carries no company attribute.
        /// </summary>
        public string Company => Entry.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
        public string EntryLocation => Entry.Location;
    }

    [Export(typeof(IFileVersionInfo))]
    internal class FileVersionInfoAdapter : IFileVersionInfo
    {
        public int GetFileMajorVersion(string filePath) => DiagFileVersionInfo.GetVersionInfo(filePath).FileMajorPart;
    }
}
