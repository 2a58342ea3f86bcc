/*
 * Relay commands, in plain and typed forms, that refuse to start while LongOperationIsRunning is
 * set. Execute claims the flag atomically and calls RaiseCanExecuteChanged while the flag is 1, so
 * any CanExecute query in between returns false. It then runs the action, clears the flag in
 * finally and raises the change again. An Execute arriving while the flag is 1 returns without
 * running.
 */
using System;
using System.Threading;

namespace Soltenor.Core.Prism.Commands
{
    public class LongRunRelayCommand : RelayCommand
    {
        public LongRunRelayCommand(Action execute) : base(execute)
        {

        }

        public LongRunRelayCommand(Action execute,Func<bool> canExecute)  : base(execute , canExecute)
        {

        }

        public override void Execute(object parameter)
        {
            // This sets the flag from 0 to 1 only if it is 0 and returns the old value in one
            // atomic step, so two callers cannot both start.
            int previousValue = Interlocked.CompareExchange(ref LongOperationIsRunning, value: 1, comparand: 0);

            if (previousValue == 1)
            {
                return;
            }

            RaiseCanExecuteChanged();

            try
            {
                base.Execute(parameter);
            }
            finally
            {
                // Cleared in finally so a failing action cannot leave the command blocked for
                // good.
                LongOperationIsRunning = 0;
            }

            RaiseCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // The flag is checked first, so canExecute is not called while an operation runs.
            return LongOperationIsRunning == 0 && base.CanExecute(parameter);

        }

    }

    public class LongRunRelayCommand<T> : RelayCommand<T>
    {
        public LongRunRelayCommand(Action<T> execute)
            : base(execute)
        {

        }

        public LongRunRelayCommand(Action<T> execute, Predicate<T> canExecute)
            : base(execute, canExecute)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return LongOperationIsRunning == 0 && base.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            // Same claim, run and release sequence as the plain command above.
            int previousValue = Interlocked.CompareExchange(ref LongOperationIsRunning, value: 1, comparand: 0);

            if (previousValue == 1)
            {
                return;
            }

            RaiseCanExecuteChanged();

            try
            {
                base.Execute(parameter);
            }
            finally
            {
                LongOperationIsRunning = 0;
            }

            RaiseCanExecuteChanged();
        }
    }
}
