/*
 * Raises CloseRequested when Closed becomes true. ClosedCommand runs the overridable Close, which
 * sets Closed, so subclasses can add steps before or after the event is raised.
 */
using System;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.Domain {

    public class EnableClosedNotificationObject : ViewModelBase {

        private bool _closed;

        public bool Closed {
            get {
                return _closed;
            }
            set {
                // The event is raised only when SetProperty reports a change and the new value is
                // true, so setting false, or setting true again, raises nothing.
                if (!SetProperty(ref _closed, value) || !_closed) {
                    return;
                }
                CloseRequested.Raise(this);
            }
        }

        public RelayCommand ClosedCommand { get; private set; }

        public event EventHandler CloseRequested;

        public EnableClosedNotificationObject() {
            ClosedCommand = new RelayCommand(Close);
        }

        protected virtual void Close() {
            Closed = true;
        }

    }

}
