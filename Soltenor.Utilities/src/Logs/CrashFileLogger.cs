/*
 * Appends timestamped crash and info entries to a per-user crash.log, and forwards exceptions to
 * an optional server logger set through SetServerLogger. Each file write takes the shared Lock,
 * resolves the log path once and caches it, trims entries older than 30 days at most once a day,
 * then appends UTF-8 text. Every entry begins with a "=== timestamp ===" header line, which
 * CleanupOldEntries matches to find where the recent entries start. The logging methods catch
 * their own failures, so logging never throws into the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Soltenor.Utilities.Logs
{
    public static class CrashFileLogger
    {
        private const string CompanyName = "Dorvilio";
        private const string AppName = "Soltenor";
        private const string FileName = "crash.log";
        private const int MaxAgeDays = 30;

        private static readonly object Lock = new object();
        /// <summary>
        /// Must match the header written by FormatEntry and LogInfo exactly, milliseconds included;
        /// if the formats drift apart, cleanup finds no headers and never trims.
        /// </summary>
        private static readonly Regex EntryTimestampRegex = new Regex(
            @"^=== (\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}) ===$",
            RegexOptions.Compiled);

        /// <summary>
        /// Set on the first successful resolution and reused afterwards, without checking whether
        /// the directory still exists.
        /// </summary>
        private static string _resolvedPath;
        /// <summary>
        /// MinValue makes the first write that finds an existing file run a cleanup.
        /// </summary>
        private static DateTime _lastCleanup = DateTime.MinValue;
        /// <summary>
        /// Null means exceptions are written to the file only.
        /// </summary>
        private static ILogger _serverLogger;

        public static void SetServerLogger(ILogger logger)
        {
            _serverLogger = logger;
        }

        public static void Log(Exception exception, string context = null)
        {
            LogToFile(exception, context);
            // The file is written before forwarding, so a local record exists even if the server
            // call fails.
            SendToServer(exception);
        }

        public static void LogInfo(string message)
        {
            try
            {
                lock (Lock)
                {
                    var path = GetLogFilePath();
                    if (path == null) return;

                    CleanupOldEntries(path);

                    // Produces a header line, an "INFO: message" line and a blank line separating
                    // entries.
                    var entry = string.Format(CultureInfo.InvariantCulture, "=== {0:yyyy-MM-dd HH:mm:ss.fff} ==={1}INFO: {2}{1}{1}",
                        DateTime.Now, Environment.NewLine, message);
                    File.AppendAllText(path, entry, Encoding.UTF8);
                }
            }
            catch
            {
                // Swallow — crash logging must never throw into the app
            }
        }

        public static void LogToFile(Exception exception, string context = null)
        {
            try
            {
                lock (Lock)
                {
                    var path = GetLogFilePath();
                    if (path == null) return;

                    CleanupOldEntries(path);

                    // The entry is built inside the lock, so its timestamp follows the order of
                    // writes to the file.
                    var entry = FormatEntry(exception, context);
                    File.AppendAllText(path, entry, Encoding.UTF8);
                }
            }
            catch
            {
                // Swallow — crash logging must never throw into the app
            }
        }

        private static void SendToServer(Exception exception)
        {
            try
            {
                // The null-conditional call makes this a no-op when no server logger is set.
                _serverLogger?.Error(exception);
            }
            catch
            {
                // Never fails the caller
            }
        }

        private static string FormatEntry(Exception exception, string context)
        {
            var sb = new StringBuilder();
            // Uses local time and invariant culture so that CleanupOldEntries can parse the header
            // back with the same pattern.
            sb.AppendFormat(CultureInfo.InvariantCulture, "=== {0:yyyy-MM-dd HH:mm:ss.fff} ===", DateTime.Now);
            sb.AppendLine();

            if (!string.IsNullOrEmpty(context))
            {
                sb.AppendFormat("Context: {0}", context);
                sb.AppendLine();
            }

            FormatException(sb, exception, "Exception");
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Recurses through the exception tree. An AggregateException lists every inner exception
        /// labelled with its index; any other exception follows its InnerException chain, labelled
        /// "Inner". A null exception writes nothing.
        /// </summary>
        private static void FormatException(StringBuilder sb, Exception ex, string label)
        {
            if (ex == null) return;

            sb.AppendFormat("{0}: {1}: {2}", label, ex.GetType().FullName, ex.Message);
            sb.AppendLine();

            if (ex.StackTrace != null)
                sb.AppendLine(ex.StackTrace);

            var aggregateEx = ex as AggregateException;
            if (aggregateEx != null)
            {
                for (var i = 0; i < aggregateEx.InnerExceptions.Count; i++)
                    FormatException(sb, aggregateEx.InnerExceptions[i], string.Format("AggregateException[{0}]", i));
            }
            else if (ex.InnerException != null)
            {
                FormatException(sb, ex.InnerException, "Inner");
            }
        }

        private static string GetLogFilePath()
        {
            if (_resolvedPath != null)
                return _resolvedPath;

            // Roaming application data is tried before local, then the temp folder.
            var candidates = new[]
            {
                Environment.SpecialFolder.ApplicationData,
                Environment.SpecialFolder.LocalApplicationData
            };

            foreach (var folder in candidates)
            {
                var basePath = Environment.GetFolderPath(folder);
                if (string.IsNullOrEmpty(basePath)) continue;

                var dir = Path.Combine(basePath, CompanyName, AppName);
                // A directory that cannot be created, for example for lack of permission, moves on
                // to the next candidate.
                try
                {
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    _resolvedPath = Path.Combine(dir, FileName);
                    return _resolvedPath;
                }
                catch
                {
                    // Try next candidate
                }
            }

            // Final fallback: TEMP
            try
            {
                var dir = Path.Combine(Path.GetTempPath(), CompanyName, AppName);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                _resolvedPath = Path.Combine(dir, FileName);
                return _resolvedPath;
            }
            catch
            {
                // Null tells callers to skip the write entirely.
                return null;
            }
        }

        private static void CleanupOldEntries(string path)
        {
            try
            {
                if (!File.Exists(path)) return;

                // Throttle: run cleanup at most once per 24 hours
                var now = DateTime.Now;
                if ((now - _lastCleanup).TotalHours < 24) return;
                // Stamped before the work, so a cleanup that fails is not retried for another 24
                // hours.
                _lastCleanup = now;

                var cutoff = now.AddDays(-MaxAgeDays);
                var lines = File.ReadAllLines(path, Encoding.UTF8);

                var cutIndex = -1;
                for (var i = 0; i < lines.Length; i++)
                {
                    var match = EntryTimestampRegex.Match(lines[i]);
                    if (!match.Success) continue;

                    DateTime entryTime;
                    // Headers that fail to parse are skipped and treated as old.
                    if (DateTime.TryParseExact(match.Groups[1].Value, "yyyy-MM-dd HH:mm:ss.fff",
                            CultureInfo.InvariantCulture, DateTimeStyles.None, out entryTime)
                        && entryTime >= cutoff)
                    {
                        cutIndex = i;
                        break;
                    }
                }

                // 0 means the first entry is already recent; -1 means no recent header was found.
                if (cutIndex <= 0) return; // Nothing to remove, or everything is old (leave file alone in that edge case)

                var sb = new StringBuilder();
                for (var i = cutIndex; i < lines.Length; i++)
                    sb.AppendLine(lines[i]);

                // Rewrites the whole file; AppendLine normalises line endings to
                // Environment.NewLine.
                File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
            }
            catch
            {
                // Swallow — crash logging must never throw into the app
            }
        }
    }
}
