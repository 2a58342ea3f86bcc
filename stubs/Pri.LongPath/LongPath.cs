// Stand-in for the Pri.LongPath library: the File, Path, Directory, FileInfo and DirectoryInfo members
// the program calls, handing on to System.IO (long paths are left to the runtime).
using System.IO;

namespace Pri.LongPath
{
	/// <summary>
	/// Every member here calls System.IO directly, so paths longer than the runtime allows fail
	/// with PathTooLongException where Pri.LongPath would still handle them.
	/// </summary>
	public static class Path
	{
		public static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
		public static readonly char AltDirectorySeparatorChar = System.IO.Path.AltDirectorySeparatorChar;
		public static string Combine(string path1, string path2) => System.IO.Path.Combine(path1, path2);
		public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);
		public static string GetFullPath(string path) => System.IO.Path.GetFullPath(path);
		public static string GetFileNameWithoutExtension(string path) => System.IO.Path.GetFileNameWithoutExtension(path);
		public static string GetExtension(string path) => System.IO.Path.GetExtension(path);
		public static string GetTempPath() => System.IO.Path.GetTempPath();
	}

	public static class File
	{
		public static bool Exists(string path) => System.IO.File.Exists(path);
		public static void Delete(string path) => System.IO.File.Delete(path);
		public static void Move(string source, string destination) => System.IO.File.Move(source, destination);
		public static FileAttributes GetAttributes(string path) => System.IO.File.GetAttributes(path);
		public static FileStream Open(string path, FileMode mode) => System.IO.File.Open(path, mode);
		public static FileStream Open(string path, FileMode mode, FileAccess access) => System.IO.File.Open(path, mode, access);
		public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => System.IO.File.Open(path, mode, access, share);
	}

	public static class Directory
	{
		public static bool Exists(string path) => System.IO.Directory.Exists(path);
		public static DirectoryInfo CreateDirectory(string path) => new DirectoryInfo(System.IO.Directory.CreateDirectory(path).FullName);
		public static string[] GetDirectories(string path, string searchPattern, SearchOption searchOption) => System.IO.Directory.GetDirectories(path, searchPattern, searchOption);
		public static DirectoryInfo GetParent(string path)
		{
			var parent = System.IO.Directory.GetParent(path);
			return parent == null ? null : new DirectoryInfo(parent.FullName);
		}
	}

	public class FileInfo
	{
		private readonly System.IO.FileInfo _info;
		public FileInfo(string fileName) { _info = new System.IO.FileInfo(fileName); }
		public string FullName => _info.FullName;
		public string Name => _info.Name;
		public long Length => _info.Length;
		public bool Exists => _info.Exists;
	}

	public class DirectoryInfo
	{
		private readonly System.IO.DirectoryInfo _info;
		public DirectoryInfo(string path) { _info = new System.IO.DirectoryInfo(path); }
		public string FullName => _info.FullName;
		public string Name => _info.Name;
		public bool Exists => _info.Exists;
	}
}
