/*
 * Checks text through a host service created by ComClient.GreateGrammarAutomation and shields
 * callers from a failing host. Start creates the service and fills a table that maps each
 * reachable language to a language the host reported. Check starts the host lazily, sends a
 * request carrying the mapped language id, and parses the reply into suggestions. A failed call
 * triggers one restart and retry, and repeated failures open a circuit that makes checks return
 * "correct" for a cooldown period. _restartLock serialises starts and restarts, the counter and
 * deadline change through Interlocked, and a ReportClosedMessage stops the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Google.ProtocolBuffers;
using CommonServiceLocator;
using Soltenor.Com.Client;
using static Soltenor.Com.Client.WordGrammar;
using Soltenor.Core.Messages.Report;
using Soltenor.Grammar.Domain;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;

namespace Soltenor.Grammar.Checks.Engines
{
    class WordGrammarEngine : IGrammarEngine
    {
        /// <summary>
        /// Separates the four fields of each raw suggestion string the host returns: start, end,
        /// description and replacement.
        /// </summary>
        private const char Delimiter = '|';
        /// <summary>
        /// Read without the lock in EnsureStarted as a fast path; set in Start under _restartLock
        /// and cleared in Stop.
        /// </summary>
        private bool _isStarted;
        /// <summary>
        /// Null until Start succeeds and again after Stop.
        /// </summary>
        private WordGrammarService? _wordGrammarService;
        private readonly ILanguageService _languageService;
        /// <summary>
        /// Maps every language the engine accepts (each reported language, its parent and its
        /// children) to the reported language whose id is sent to the host.
        /// </summary>
        private readonly Dictionary<Language, Language> _languages = new Dictionary<Language, Language>();
        private readonly object _restartLock = new object();
        /// <summary>
        /// Failed checks in a row; reset to zero by any successful call or when the circuit closes.
        /// </summary>
        private int _consecutiveFailures;
        /// <summary>
        /// UTC ticks until which checks are skipped; zero means the circuit is closed.
        /// </summary>
        private long _circuitOpenUntilTicks;
        /// <summary>
        /// With a value of 3, the third failure in a row opens the circuit.
        /// </summary>
        private const int FailureThreshold = 3;
        private static readonly TimeSpan CircuitCooldown = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Several keys share one engine language, so Distinct drops duplicate values; a new list
        /// is built on each read.
        /// </summary>
        public List<Language> SupportedLanguages => _languages.Values.Distinct().ToList();

        /// <summary>
        /// Fallback ids that GetEngineLanguageId uses only when a language is absent from
        /// _languages; all four keys map to the same id.
        /// </summary>
        private readonly Dictionary<int, int> MappingSchema = new Dictionary<int, int>()
        {
            { 31764, 1044 },
            { 30740, 1044 },
            { 20, 1044 },
            { 2068, 1044 }
        };

        public WordGrammarEngine(ILanguageService languageService)
        {
            _languageService = languageService;

            var bus = ServiceLocator.Current.GetInstance<Core.Messaging.IEventBus>();
            // Stops the host whenever a ReportClosedMessage is published, so the next check starts
            // a new one through EnsureStarted.
            bus.Subscribe<ReportClosedMessage>(this, m => Stop());
        }

        public bool IsLanguageSupported(Language language)
        {
            // Supported means present in the table filled at start or among the fallback ids,
            // since 0 is the lookup's "not found" value.
            return GetEngineLanguageId(language) != 0;
        }

        /// <summary>
        /// Every failure path returns a correct result with no suggestions, so a broken host never
        /// surfaces an error to the caller; only the logs and the circuit record it.
        /// </summary>
        public CheckGrammarResult Check(string textToCheck, GrammarOptions options)
        {
            // While the circuit is open, text is reported correct without touching the host.
            if (IsCircuitOpen())
            {
                return new CheckGrammarResult(true, new List<GrammarSuggestion>());
            }

            EnsureStarted();

            // Copied once so the restart logic can tell, by reference, whether another thread has
            // already replaced this instance.
            var service = _wordGrammarService;
            if (service is null)
            {
                // A host that could not be started counts as one failure toward opening the
                // circuit.
                TripCircuitIfThresholdReached();
                return new CheckGrammarResult(true, new List<GrammarSuggestion>());
            }

            // An unsupported language maps to 0, which is sent to the host unchanged.
            var engineLanguageId = GetEngineLanguageId(options.Language);
            var request = CheckRequest.CreateBuilder()
                .SetLanguageId(engineLanguageId)
                .SetWord(textToCheck)
                .Build();

            try
            {
                var response = service.CheckGrammar(request);
                Interlocked.Exchange(ref _consecutiveFailures, 0);
                return BuildResult(response);
            }
            catch (Exception e)
            {
                CrashFileLogger.Log(e, "WordGrammarEngine.Check failed, restarting host");

                // Restarts only when no other thread has replaced the failing service; a newer
                // instance is reused for the single retry instead.
                var replacement = TryRestartHostIfStale(service);
                if (replacement is not null)
                {
                    try
                    {
                        var retry = replacement.CheckGrammar(request);
                        Interlocked.Exchange(ref _consecutiveFailures, 0);
                        return BuildResult(retry);
                    }
                    catch (Exception retryException)
                    {
                        CrashFileLogger.Log(retryException, "WordGrammarEngine.Check retry failed");
                    }
                }

                // Reached when no replacement was available or the retry threw; one failure is
                // counted for the whole call, not one per attempt.
                TripCircuitIfThresholdReached();
                return new CheckGrammarResult(true, new List<GrammarSuggestion>());
            }
        }

        /// <summary>
        /// response.Correct becomes IsCorrect; a parse error here is thrown inside Check's try
        /// block and handled like a failed call.
        /// </summary>
        private static CheckGrammarResult BuildResult(CheckResponse response)
        {
            var suggestions = ParseSuggestions(response.SuggestionsList.ToList());
            return new CheckGrammarResult(response.Correct, suggestions);
        }

        /// <summary>
        /// Double-checked start: the unlocked read skips the lock once started, and the check
        /// inside the lock keeps two threads from both starting a host. A failed Start leaves
        /// _isStarted false, so the next check tries again.
        /// </summary>
        private void EnsureStarted()
        {
            if (_isStarted)
            {
                return;
            }

            lock (_restartLock)
            {
                if (!_isStarted)
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// Under _restartLock, compares the current service with the one that failed. A different,
        /// non-null instance means another thread already restarted, so it is returned as is.
        /// Otherwise the host is stopped and started again, and the new service is returned; that
        /// is null when Start leaves no service, and any exception is logged and also gives null.
        /// </summary>
        private WordGrammarService? TryRestartHostIfStale(WordGrammarService stale)
        {
            lock (_restartLock)
            {
                var current = _wordGrammarService;
                if (current is not null && !ReferenceEquals(current, stale))
                {
                    return current;
                }

                try
                {
                    Stop();
                    Start();
                    return _wordGrammarService;
                }
                catch (Exception e)
                {
                    CrashFileLogger.Log(e, "WordGrammarEngine.TryRestartHostIfStale failed");
                    return null;
                }
            }
        }

        /// <summary>
        /// Closed when the deadline is zero, open until the deadline passes. Once it has passed,
        /// CompareExchange lets only the thread that clears the deadline reset the failure count.
        /// Example: a circuit opened at T with a one-minute cooldown skips a check at T+30s and
        /// closes on a check at T+65s.
        /// </summary>
        private bool IsCircuitOpen()
        {
            var openUntil = Interlocked.Read(ref _circuitOpenUntilTicks);
            if (openUntil == 0)
            {
                return false;
            }

            if (DateTime.UtcNow.Ticks < openUntil)
            {
                return true;
            }

            if (Interlocked.CompareExchange(ref _circuitOpenUntilTicks, 0, openUntil) == openUntil)
            {
                Interlocked.Exchange(ref _consecutiveFailures, 0);
            }

            return false;
        }

        /// <summary>
        /// Counts one failure and, once the count reaches FailureThreshold, sets the deadline to
        /// now plus CircuitCooldown, logs the event and warns the user.
        /// </summary>
        private void TripCircuitIfThresholdReached()
        {
            var failures = Interlocked.Increment(ref _consecutiveFailures);
            if (failures >= FailureThreshold)
            {
                var openUntil = DateTime.UtcNow + CircuitCooldown;
                Interlocked.Exchange(ref _circuitOpenUntilTicks, openUntil.Ticks);
                CrashFileLogger.Log(new InvalidOperationException($"WordGrammarEngine: circuit opened after {failures} consecutive failures. Suspending Word grammar engine until {openUntil:O}"), "WordGrammarEngine.Check");
                NotifyCheckSuspended();
            }
        }

        /// <summary>
        /// Errors from locating or using the notification service are logged to file and swallowed,
        /// so a failed notice never breaks the check.
        /// </summary>
        private void NotifyCheckSuspended()
        {
            try
            {
                var notifications = ServiceLocator.Current.GetInstance<Presentation.UI.Services.Interfaces.INotificationService>();
                notifications.Notify("word-grammar-suspended", Presentation.UI.Notifications.NotificationSeverity.Warning, Resources.GrammarMessages.WordEngineSuspendedWarning);
            }
            catch (Exception e)
            {
                CrashFileLogger.LogToFile(e, "WordGrammarEngine.NotifyCheckSuspended");
            }
        }

        /// <summary>
        /// Splits each item on the delimiter and reads fields 0 to 3; for example,
        /// "4|7|Agreement|are" gives ErrorStart 4, ErrorEnd 7, Description "Agreement" and
        /// Suggestion "are". Fields after the fourth are ignored.
        /// </summary>
        private static List<GrammarSuggestion> ParseSuggestions(List<string> rawSuggestions)
        {
            var suggestions = new List<GrammarSuggestion>();
            foreach (var item in rawSuggestions)
            {
                var parts = item.Split(Delimiter);
                suggestions.Add(new GrammarSuggestion
                {
                    ErrorStart = int.Parse(parts[0]),
                    ErrorEnd = int.Parse(parts[1]),
                    Description = parts[2],
                    Suggestion = parts[3]
                });
            }
            return suggestions;
        }

        /// <summary>
        /// An engine already started is left as it is. The service is published and marked started
        /// only after its language list has been read. On failure the new instance is closed and disposed, and the error is logged, not
        /// rethrown. _languages is never cleared, so languages accumulate across restarts.
        /// </summary>
        public void Start()
        {
            lock (_restartLock)
            {
                if (_isStarted)
                {
                    return;
                }

                try
                {
                    var service = ComClient.GreateGrammarAutomation();
                    try
                    {
                        foreach (var code in service.Start(None.DefaultInstance).LanguageIdList)
                        {
                            AddLanguage(code);
                        }
                        _wordGrammarService = service;
                        _isStarted = true;
                    }
                    catch
                    {
                        // Cleanup errors are swallowed so that the original error is the one
                        // rethrown and logged below.
                        try { service.Close(None.DefaultInstance); } catch { }
                        try { service.Dispose(); } catch { }
                        throw;
                    }
                }
                catch (Exception e)
                {
                    CrashFileLogger.LogToFile(e, "WordGrammarEngine.Start");
                }
            }
        }

        /// <summary>
        /// Closes and disposes the current service, ignoring any error, and always clears the
        /// reference and the started flag in finally, so EnsureStarted starts a new host on the
        /// next check.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (_wordGrammarService is not null)
                {
                    _wordGrammarService.Close(None.DefaultInstance);
                    _wordGrammarService.Dispose();
                }
            }
            catch
            {
            }
            finally
            {
                _wordGrammarService = null;
                _isStarted = false;
            }
        }

        /// <summary>
        /// Skips codes that the language service resolves to Language.Unresolved. A resolved
        /// language, its parent and each of its children are all mapped to it; a key already
        /// present keeps its first mapping, so a child shared by two reported languages stays with
        /// the one added first.
        /// </summary>
        private void AddLanguage(int code)
        {
            var language = _languageService.Get(code, false);
            if (language.Id != Language.Unresolved.Id)
            {
                AddLanguage(language, language);
                AddLanguage(language.Parent, language);
                foreach (var child in _languageService.GetChildren(language))
                {
                    AddLanguage(child, language);
                }
            }
        }

        private void AddLanguage(Language supportedLanguage, Language engineLanguage)
        {
            if (!_languages.ContainsKey(supportedLanguage))
            {
                _languages.Add(supportedLanguage, engineLanguage);
            }
        }

        /// <summary>
        /// Tries the table first, then the fallback ids keyed by the language's own id, and returns
        /// 0 when neither has it.
        /// </summary>
        private int GetEngineLanguageId(Language language)
        {
            if (_languages.ContainsKey(language))
            {
                return _languages[language].Id;
            }

            if (MappingSchema.ContainsKey(language.Id))
            {
                return MappingSchema[language.Id];
            }

            return 0;
        }
    }

}
