/*
 * Drives periodic autosave with a timer that publishes AutoSaveIntervalElapsedMessage on the event
 * bus each time its interval elapses, leaving the saving itself to subscribers of that message.
 * The timer starts at construction when autosave is enabled in the options. After that,
 * AutoSaveChangedMessage events start or stop it. Start rereads the interval from settings every
 * time, so a changed interval applies from the next start.
 */
using System;
using System.ComponentModel.Composition;
using System.Timers;
using Soltenor.Core.Messages.Options;
using Soltenor.Core.Messaging;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.Projects.Services.Interfaces;

namespace Soltenor.Presentation.Projects.Services.Implementations
{
    [Export(typeof(IProjectAutoSaveService))]
    internal class ProjectAutoSaveService : IProjectAutoSaveService, IDisposable
    {
        private bool _disposed;

        private readonly IEventBus _eventBus;
        private readonly IConfigSettings _settings;
        private readonly Timer _timer;

        [ImportingConstructor]
        public ProjectAutoSaveService(IEventBus eventBus, IConfigSettings settings)
        {
            _eventBus = eventBus;
            _settings = settings;

            _eventBus.Subscribe<AutoSaveChangedMessage>(this, AutoSaveSettingsChanged);

            _timer = new Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default,
            // so the message is published off the calling thread once per interval.
            _timer.Elapsed += (o, e) => { _eventBus.Publish(new AutoSaveIntervalElapsedMessage()); };

            if (_settings.Options.AutoSaveEnabled) Start();
        }

        private void Start()
        {
            _timer.Interval = GetInterval();
            _timer.Start();
        }

        private void Stop()
        {
            _timer.Stop();
        }

        private void AutoSaveSettingsChanged(AutoSaveChangedMessage message)
        {
            if (message.AutoSaveEnabled)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        private double GetInterval()
        {
            // Settings hold minutes and the timer needs milliseconds; for example, 5 becomes 5 *
            // 60 * 1000 = 300000.
            return _settings.Options.AutoSaveTimeInterval * 60 * 1000;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless after the timer has been stopped and released.
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _timer?.Stop();
                _timer?.Dispose();
            }
            _disposed = true;
        }
    }
}
