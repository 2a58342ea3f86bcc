/*
 * Commands that wrap a delegate, with an optional predicate for CanExecute, in parameterless and
 * typed forms. Without a predicate a command can always execute. Exceptions from the action are
 * caught and passed to CrashFileLogger rather than propagated to the caller.
 */
using System;
using Soltenor.Utilities.Logs;

namespace Soltenor.Core.Prism.Commands
{
    public  class RelayCommand : CommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            // The action is required, so a null one fails at construction rather than on first
            // execute.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public override void Execute(object parameter)
        {
            try
            {
                _execute();
            }
            catch ( Exception exception)
            {
                CrashFileLogger.Log(exception, "RelayCommand.Execute");
            }
        }


    }

    public class RelayCommand<T> : CommandBase
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            // The parameter is cast to T. Another type throws here, outside any try, and null
            // fails when T is a non-nullable value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public override void Execute(object parameter)
        {
            try
            {
                // The cast sits inside the try, so a wrong parameter type is logged here rather
                // than thrown, unlike in CanExecute.
                _execute((T)parameter);
            }
            catch (Exception exception)
            {
                CrashFileLogger.Log(exception, "RelayCommand<T>.Execute");
            }

        }

    }
}
