using System;
using System.Windows.Input;

namespace Soltenor.Core.Prism.Commands
{
	/// <summary>
	/// Represents the base command which other commands should derive from.
	/// </summary>
	public abstract class CommandBase : ICommand
	{
		/// <summary>
		/// Occurs when changes occur that affect whether the command should execute.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				// Handlers go to CommandManager.RequerySuggested, which holds them weakly, so
				// subscribers must keep their own delegate reference alive.
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		//since we depend on .NET's requery suggestion manager, we should use this method
		/// <summary>
		/// Raise the CanExecuteChanged event in a WPF approved method.
		/// </summary>
		protected void RaiseCanExecuteChanged()
		{
			// This raises RequerySuggested for every command, not just this one.
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Notifies when the command is executable or not.
		/// </summary>
		public abstract bool CanExecute(object parameter);

		/// <summary>
		/// Executes the command immediatelly.
		/// </summary>
		/// <param name="parameter">Takes a single parameter of any type as an object.</param>
		public abstract void Execute(object parameter);

    /// <summary>
    /// Static, so one value is shared by every command type deriving from this class.
    /// </summary>
    protected static int LongOperationIsRunning = 0;
  }
}
