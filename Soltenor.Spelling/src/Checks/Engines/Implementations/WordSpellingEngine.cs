using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Soltenor.Com.Client;
using Soltenor.Core.Messages.Report;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.UI.Notifications;
using Soltenor.Spelling.Domain;
using Soltenor.Spelling.Resources;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.Logs;

namespace Soltenor.Spelling.Checks.Engines.Implementations
{
    /// <summary>
    /// Spelling engine backed by the Word Automation host. Consecutive host failures open a circuit
    /// that skips the host for CircuitCooldown. Results are cached by the base class, so any
    /// fallback "correct" result is removed from the cache.
    /// </summary>
    internal class WordSpellingEngine : BaseSpellingEngine
    {
        // After this many consecutive failures (crashes, timeouts, null host),
        // Word is suspended for CircuitCooldown. The common cause is the Word
        // Automation server showing a modal dialog or having entered
        // InCall/SendsKeystrokes state; further calls would time out, so we
        // stop hammering it until the cooldown elapses or the host is recreated
        // (e.g. by a new check request).
        private const int FailureThreshold = 3;
        private static readonly TimeSpan CircuitCooldown = TimeSpan.FromMinutes(1);

        private readonly ILanguageService _languageService;

        private WordSpellingService _wordSpellingService;
        private int _consecutiveFailures;
        /// <summary>
        /// UTC ticks until which checks are skipped; 0 means the circuit is closed. It is always
        /// accessed through Interlocked so the 64-bit value is never read half-written.
        /// </summary>
        private long _circuitOpenUntilTicks;

        public override string EngineName => Messages.WordEngineName;

        public override SpellingEngineType EngineType => SpellingEngineType.Word;

        private readonly Dictionary<int, int> _languages = new Dictionary<int, int>();
        private readonly object _restartLock = new object();

        /// <summary>
        /// Fallback host IDs, consulted after _languages. AddLanguageMapping adds only missing
        /// keys, so these seeded entries are never overwritten.
        /// </summary>
        private Dictionary<int, int> MappingSchema = new Dictionary<int, int>
        {
            { 31764 , 1044 },
            { 30740 , 2068 },
            { 20 , 2068 },
        };

        // True if the most recent CheckInternal call couldn't actually query
        // the Word Automation host and therefore fell back to "correct = true".
        // Used to avoid poisoning the result cache with that fallback while word
        // analysis is suspended.
        [ThreadStatic]
        private static bool _lastCheckNotPerformed;

        public WordSpellingEngine(ILanguageService languageService)
        {
            _languageService = languageService;

            // Each closed report stops the host; the next check starts it again through
            // EnsureStarted.
            ServiceLocator.Current.GetInstance<IEventBus>()
                .Subscribe<ReportClosedMessage>(this, x =>
                {
                    Stop();
                });
        }

        protected override void StartInternal()
        {
            try
            {
                var service = ComClient.CreateWordAutomation();
                try
                {
                    var response = service.Start(None.DefaultInstance);

                    if (!response.LanguageIdList.Any())
                    {
                        // try re-create the Word Automation process
                        response = service.Start(None.DefaultInstance);
                    }

                    foreach (var id in response.LanguageIdList)
                    {
                        AddLanguage(id);
                    }

                    // The service is published only after every language is added. A failure
                    // before this point closes the host and leaves the field null.
                    _wordSpellingService = service;
                }
                catch
                {
                    // host is alive but Start failed (e.g. host busy/InCall) —
                    // close it so the underlying process doesn't leak.
                    try { service.Close(None.DefaultInstance); } catch { /* best effort */ }
                    try { service.Dispose(); } catch { /* best effort */ }
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Start errors are only logged. CheckInternal then sees a null service and counts
                // it toward the circuit threshold.
                CrashFileLogger.LogToFile(ex, nameof(WordSpellingEngine) + "." + nameof(StartInternal));
            }
        }

        protected override void StopInternal()
        {
            try
            {
                _wordSpellingService?.Close(None.DefaultInstance);
                _wordSpellingService?.Dispose();
            }
            catch
            {
                // Ignore
            }
            finally
            {
                // Cleared in finally so that a throwing Close still leaves no stale host for later
                // checks.
                _wordSpellingService = null;
            }
        }

        public override IEnumerable<Language> GetAvailableLanguages()
        {
            return _languages.Keys
                .Select(id => _languageService.Get(id, true))
                .Where(x => x.Id != Language.Unresolved.Id)
                .Distinct();
        }

        public override ResolveSpellingLanguageResult CheckSpellingAvailability(Language language)
        {
            var available = GetEngineLanguageId(language) != 0;

            return new ResolveSpellingLanguageResult
            {
                IsResolved = available,
                NotSupported = !available,
            };
        }

        public override CheckSpellingResult Check(string word, SpellingOptions options)
        {
            // While the circuit is open, return a fast neutral result without
            // touching the Word Automation host.
            if (IsCircuitOpen())
            {
                // Returned without calling base.Check, so nothing from the suspension window is
                // cached.
                return new CheckSpellingResult(true);
            }

            // The flag is ThreadStatic and set by CheckInternal on this same thread, so it must be
            // cleared before each check.
            _lastCheckNotPerformed = false;

            var result = base.Check(word, options);

            // base.Check caches every result regardless of HasErrors. If
            // CheckInternal couldn't actually reach the Word Automation host
            // (null service or failed call), the returned value is the fake
            // "correct=true" result and must not be cached — otherwise the word
            // appears correct forever after the engine comes back.
            if (_lastCheckNotPerformed)
            {
                // The key must match the one base.Check stored the result under.
                _cache.TryRemove(GetCacheKey(word, options), out _);
            }

            return result;
        }

        protected override CheckSpellingResult CheckInternal(string word, SpellingOptions options)
        {
            EnsureStarted();

            // Local copy, so a concurrent restart that swaps the field doesn't affect this call.
            // The same instance is passed as the stale host below.
            var service = _wordSpellingService;

            if (service == null)
            {
                // Engine failed to start (e.g. Word host busy at launch).
                // Count this as a failure for the circuit-breaker too — otherwise
                // a service that never starts will retry on every check and
                // never accumulate toward the threshold.
                TripCircuitIfThresholdReached();

                _lastCheckNotPerformed = true;

                return new CheckSpellingResult(true);
            }

            var request = CheckRequest.CreateBuilder()
                .SetLanguageId(GetEngineLanguageId(options.Language))
                .SetWord(word)
                .Build();

            try
            {
                var res = service.CheckWord(request);
                System.Threading.Interlocked.Exchange(ref _consecutiveFailures, 0);
                return BuildResult(res, options);
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, nameof(WordSpellingEngine) + "." + nameof(CheckInternal) + " failed, restarting host");

                // The Word Automation process may have crashed. Restart it once
                // and retry. If that also fails, trip the circuit-breaker so
                // subsequent checks skip Word entirely until cooldown.
                var restarted = TryRestartHostIfStale(service);
                if (restarted != null)
                {
                    try
                    {
                        var res = restarted.CheckWord(request);
                        System.Threading.Interlocked.Exchange(ref _consecutiveFailures, 0);
                        return BuildResult(res, options);
                    }
                    catch (Exception retryEx)
                    {
                        CrashFileLogger.Log(retryEx, nameof(WordSpellingEngine) + "." + nameof(CheckInternal) + " retry failed");
                    }
                }

                // A check that fails, including its one restart and retry, counts as one failure.
                // With FailureThreshold = 3, the third consecutive failing check opens the
                // circuit.
                TripCircuitIfThresholdReached();
                _lastCheckNotPerformed = true;

                return new CheckSpellingResult(true);
            }
        }

        private void EnsureStarted()
        {
            // Fast path without the lock. The check is repeated inside the lock so only one thread
            // calls Start. A start that failed left no host, so it is tried again.
            if (_isStarted && _wordSpellingService != null)
            {
                return;
            }

            lock (_restartLock)
            {
                if (!_isStarted || _wordSpellingService == null)
                {
                    Start();
                }
            }
        }

        private static CheckSpellingResult BuildResult(CheckResponse res, SpellingOptions options)
        {
            // Suggestions are fetched lazily, only for incorrect words when generation was
            // requested. Otherwise the result gets an empty list.
            Func<List<string>> getSuggestions = !res.Correct && options.ShouldGenerateSuggestions
                ? () => res.SuggestionsList.ToList()
                : new Func<List<string>>(() => new List<string>());

            return new CheckSpellingResult(res.Correct, getSuggestions);
        }

        // Tears down the existing Word host (if any) and starts a fresh one.
        // Returns the new host on success, the current host if a concurrent
        // restart succeeded first, or null if no host could be produced.
        // Caller is expected to retry the original request on the returned
        // host (when non-null).
        private WordSpellingService TryRestartHostIfStale(WordSpellingService stale)
        {
            lock (_restartLock)
            {
                var current = _wordSpellingService;
                // Another thread already replaced the stale host, so retry on that one rather than
                // restarting a second time.
                if (current != null && !ReferenceEquals(current, stale))
                {
                    return current;
                }

                try
                {
                    Stop();
                    Start();
                    // May be null, because StartInternal logs and swallows its own failures.
                    return _wordSpellingService;
                }
                catch (Exception ex)
                {
                    CrashFileLogger.Log(ex, nameof(WordSpellingEngine) + "." + nameof(TryRestartHostIfStale) + " failed");
                    return null;
                }
            }
        }

        private bool IsCircuitOpen()
        {
            var until = System.Threading.Interlocked.Read(ref _circuitOpenUntilTicks);
            if (until == 0)
            {
                return false;
            }

            if (DateTime.UtcNow.Ticks < until)
            {
                return true;
            }

            // Cooldown elapsed — clear the breaker and reset the counter.
            if (System.Threading.Interlocked.CompareExchange(ref _circuitOpenUntilTicks, 0L, until) == until)
            {
                // Only the thread whose CompareExchange matched gets here, so the counter and
                // cache are reset once per cooldown.
                System.Threading.Interlocked.Exchange(ref _consecutiveFailures, 0);

                // Drop any cached fallback "correct=true" results from the
                // suspension window — otherwise subsequent checks for the same
                // word would hit them and keep the engine looking disabled.
                _cache.Clear();
            }

            return false;
        }

        private void TripCircuitIfThresholdReached()
        {
            var failures = System.Threading.Interlocked.Increment(ref _consecutiveFailures);
            if (failures >= FailureThreshold)
            {
                // The cooldown is one minute from the moment of the threshold failure. Until then
                // Check returns correct without touching the host.
                var resumeAt = DateTime.UtcNow + CircuitCooldown;
                System.Threading.Interlocked.Exchange(ref _circuitOpenUntilTicks, resumeAt.Ticks);
                _cache.Clear();

                CrashFileLogger.Log(
                    new InvalidOperationException($"{nameof(WordSpellingEngine)}: circuit opened after {failures} consecutive failures. " +
                                                  $"Suspending Word engine until {resumeAt:O}"),
                    nameof(WordSpellingEngine) + "." + nameof(CheckInternal));

                NotifyCheckSuspended();
            }
        }

        private void NotifyCheckSuspended()
        {
            try
            {
                var notificationService = ServiceLocator.Current.GetInstance<Soltenor.Presentation.UI.Services.Interfaces.INotificationService>();
                notificationService.Notify("word-spelling-suspended", NotificationSeverity.Warning, Messages.WordEngineSuspendedWarning);
            }
            catch (Exception ex)
            {
                CrashFileLogger.LogToFile(ex, nameof(WordSpellingEngine) + "." + nameof(NotifyCheckSuspended));
            }
        }

        private void AddLanguage(int code)
        {
            var language = _languageService.GetByPrimaryLanguageId(code, false);

            if (language.Id != Language.Unresolved.Id)
            {
                AddLanguageMapping(language.Id, code);

                // The parent language is mapped to the same host ID, so checks in the parent
                // language also resolve. Root and self-parent are skipped.
                if (language.Parent != null && language.Parent.Id != Language.Root.Id && language.Parent.Id != language.Id)
                {
                    AddLanguageMapping(language.Parent.Id, code);
                }
            }
        }

        private void AddLanguageMapping(int languageId, int originalLcid)
        {
            if (languageId == Language.Unresolved.Id)
            {
                return;
            }

            // The first host ID reported for a language wins; later IDs for it are ignored.
            if (_languages.ContainsKey(languageId))
            {
                return;
            }

            _languages.Add(languageId, originalLcid);

            if (!MappingSchema.ContainsKey(languageId))
            {
                MappingSchema[languageId] = originalLcid;
            }
        }

        private int GetEngineLanguageId(Language language)
        {
            if (_languages.ContainsKey(language.Id))
            {
                return _languages[language.Id];
            }

            if (MappingSchema.ContainsKey(language.Id))
            {
                return MappingSchema[language.Id];
            }

            // 0 means no mapping; CheckSpellingAvailability treats it as not supported.
            return 0;
        }
    }
}
