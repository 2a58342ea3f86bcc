using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Soltenor.Utilities.Logs;

namespace Soltenor.CloudIntegration.Services
{
    /// <summary>
    /// Helper class for HTTP operations with automatic retry logic.
    /// Implements exponential backoff for transient failures.
    /// </summary>
    public static class HttpRetryHelper
    {
        /// <summary>
        /// 81920 bytes, the same size Stream.CopyTo uses by default.
        /// </summary>
        private const int CopyBufferSize = 81920; // 80KB buffer for efficient file copying

        /// <summary>
        /// Executes an HTTP operation with automatic retry on transient failures.
        /// </summary>
        /// <typeparam name="T">Return type of the operation.</typeparam>
        /// <param name="operation">The async operation to execute.</param>
        /// <param name="logger">Logger instance for error reporting.</param>
        /// <param name="operationName">Name of the operation for logging.</param>
        /// <param name="maxRetries">Maximum number of retry attempts. Default is 1 for idempotent operations.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Result of the operation.</returns>
        public static async Task<T> ExecuteWithRetryAsync<T>(
            Func<Task<T>> operation,
            ILogger logger,
            string operationName,
            int maxRetries = 1,
            CancellationToken ct = default)
        {
            // Up to maxRetries + 1 calls in total; with the default 1 that is one call plus one
            // retry after 1000 ms. A negative maxRetries skips the loop and throws.
            int attempt = 0;
            while (attempt <= maxRetries)
            {
                try
                {
                    return await operation().ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    throw; // User cancellation - don't retry
                }
                catch (TaskCanceledException) when (attempt < maxRetries)
                {
                    // Timeout - retry
                    int delay = GetBackoffDelay(attempt);
                    logger.Error(new Exception($"[{operationName}] Attempt {attempt + 1} timed out, retrying in {delay}ms"));
                    // Passing ct means a cancel during the wait ends it at once with
                    // OperationCanceledException.
                    await Task.Delay(delay, ct).ConfigureAwait(false);
                }
                catch (System.Net.Http.HttpRequestException ex) when (attempt < maxRetries && IsTransientError(ex))
                {
                    // Network error - retry if transient
                    int delay = GetBackoffDelay(attempt);
                    logger.Error(new Exception($"[{operationName}] Attempt {attempt + 1} failed (transient), retrying in {delay}ms: {ex.Message}"));
                    await Task.Delay(delay, ct).ConfigureAwait(false);
                }
                // Reached only after a caught, retriable failure; success returns and other errors
                // propagate.
                attempt++;
            }
            // Unreachable for maxRetries zero or more, since the last attempt either returns or
            // rethrows.
            throw new InvalidOperationException("Retry logic error: should not reach here");
        }

        /// <summary>
        /// Executes an HTTP operation with automatic retry on transient failures (void return).
        /// </summary>
        /// <param name="operation">The async operation to execute.</param>
        /// <param name="logger">Logger instance for error reporting.</param>
        /// <param name="operationName">Name of the operation for logging.</param>
        /// <param name="maxRetries">Maximum number of retry attempts. Default is 1 for idempotent operations.</param>
        /// <param name="ct">Cancellation token.</param>
        public static async Task ExecuteWithRetryAsync(
            Func<Task> operation,
            ILogger logger,
            string operationName,
            int maxRetries = 1,
            CancellationToken ct = default)
        {
            int attempt = 0;
            while (attempt <= maxRetries)
            {
                try
                {
                    await operation().ConfigureAwait(false);
                    // Leaves the loop on success; unlike the generic overload, a negative
                    // maxRetries returns without ever calling operation.
                    break;
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    throw; // User cancellation
                }
                catch (TaskCanceledException) when (attempt < maxRetries)
                {
                    int delay = GetBackoffDelay(attempt);
                    logger.Error(new Exception($"[{operationName}] Attempt {attempt + 1} timed out, retrying in {delay}ms"));
                    await Task.Delay(delay, ct).ConfigureAwait(false);
                }
                catch (System.Net.Http.HttpRequestException ex) when (attempt < maxRetries && IsTransientError(ex))
                {
                    int delay = GetBackoffDelay(attempt);
                    logger.Error(new Exception($"[{operationName}] Attempt {attempt + 1} failed (transient), retrying in {delay}ms: {ex.Message}"));
                    await Task.Delay(delay, ct).ConfigureAwait(false);
                }
                attempt++;
            }
        }

        /// <summary>
        /// Saves HTTP response content to file using streaming to preserve byte-for-byte accuracy.
        /// </summary>
        /// <param name="response">The HTTP response message.</param>
        /// <param name="filePath">Destination file path.</param>
        /// <param name="ct">Cancellation token.</param>
        public static async Task SaveContentToFileAsync(
            HttpResponseMessage response,
            string filePath,
            CancellationToken ct)
        {
            // FileMode.Create truncates any existing file at the path, and FileShare.None blocks
            // other readers until the copy ends.
            try
            {
                using (var contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var fileStream = new System.IO.FileStream(
                    filePath,
                    System.IO.FileMode.Create,
                    System.IO.FileAccess.Write,
                    System.IO.FileShare.None,
                    CopyBufferSize,
                    System.IO.FileOptions.Asynchronous))
                {
                    await contentStream.CopyToAsync(fileStream, CopyBufferSize, ct).ConfigureAwait(false);
                }
            }
            catch
            {
                // Clean up partially written file on error
                try { System.IO.File.Delete(filePath); } catch { }
                throw;
            }
        }

        // Compiled regex for extracting HTTP status code from exception messages: the code is followed by
        // its reason phrase in parentheses ("404 (Not Found)"), so a port such as ":443" is not read as one.
        private static readonly Regex StatusCodeRegex = new Regex(@"\b([1-5]\d{2}) \(", RegexOptions.Compiled);

        /// <summary>
        /// Extracts HTTP status code from exception message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <returns>The HTTP status code, or 0 if not found.</returns>
        private static int ExtractStatusCode(string message)
        {
            var match = StatusCodeRegex.Match(message);
            if (match.Success && int.TryParse(match.Groups[1].Value, out int code))
            {
                return code;
            }
            // 0 stands for "no code found" and is treated as a network failure by callers.
            return 0;
        }
        
        /// <summary>
        /// Determines if an HTTP exception represents a transient error that should be retried.
        /// </summary>
        /// <param name="ex">The HTTP request exception.</param>
        /// <returns>True if the error is transient and should be retried, false otherwise.</returns>
        public static bool IsTransientError(HttpRequestException ex)
        {
            // Extract HTTP status code from exception message
            int statusCode = ExtractStatusCode(ex.Message);
            
            // No HTTP status code - likely a network error (connection refused, DNS failure, etc.)
            if (statusCode == 0)
            {
                // No code found is taken as a connection-level failure and retried.
                return true; // Treat as transient (timeout, connection reset, etc.)
            }
            
            // Specific transient errors (4xx but still retriable)
            if (statusCode == 408 || statusCode == 429)
            {
                return true;
            }
            
            // 4xx client errors are not transient (400, 401, 403, 404, etc.)
            if (statusCode >= 400 && statusCode < 500)
            {
                // 1xx to 3xx codes also fall through to true below, since only 400–499 is
                // excluded.
                return false;
            }
            
            // 5xx server errors are transient (500, 502, 503, 504, etc.)
            return true;
        }

        /// <summary>
        /// Gets a user-friendly error message from an HTTP exception.
        /// </summary>
        /// <param name="ex">The exception to analyze.</param>
        /// <returns>A user-friendly error message.</returns>
        public static string GetUserFriendlyErrorMessage(Exception ex)
        {
            // Comes first because TaskCanceledException is not an HttpRequestException and needs
            // its own message.
            if (ex is TaskCanceledException)
            {
                return "Connection timed out. Please check your network connection.";
            }
            
            if (ex is HttpRequestException httpEx)
            {
                // Extract status code once and reuse for switch dispatch
                int statusCode = ExtractStatusCode(httpEx.Message);
                switch (statusCode)
                {
                    case 401:
                        return "Authentication failed. Please check your credentials.";
                    case 403:
                        return "Access denied. Insufficient permissions.";
                    case 404:
                        return "API endpoint not found. Please check the server URL.";
                    case 408:
                        return "Request timed out. Please try again.";
                    case 429:
                        return "Too many requests. Please try again later.";
                    default:
                        // Check for 5xx server errors without re-parsing
                        if (statusCode >= 500)
                        {
                            return "Server error. Please try again later.";
                        }
                        // Covers messages with no code or a 1xx to 4xx code not listed above.
                        return $"Network error: {httpEx.Message}";
                }
            }

            return ex.Message;
        }

        /// <summary>
        /// Calculates exponential backoff delay for retry attempts.
        /// First retry (attempt 0): 1000ms
        /// </summary>
        /// <param name="attempt">Current attempt number (0-based).</param>
        /// <returns>Delay in milliseconds.</returns>
        private static int GetBackoffDelay(int attempt)
        {
            // Doubles each attempt: 0 gives 1000 ms, 1 gives 2000, 2 gives 4000; from attempt 21
            // the int overflows to a negative value.
            return 1000 * (1 << attempt);
        }
    }
}
