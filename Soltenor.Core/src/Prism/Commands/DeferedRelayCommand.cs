using System;
using System.Timers;
using Soltenor.Utilities.Logs;

namespace Soltenor.Core.Prism.Commands
{
	/// <summary>
	/// Represents a command whose actual execution is defered by 1 second after
	/// the last .Execute() call.
	/// </summary>
	public class DeferedRelayCommand : RelayCommand
	{
		private readonly Timer _timer;

		/// <summary>
		/// Represents a command whose actual execution is defered by 1 second after
		/// the last .Execute() call.
		/// </summary>
		/// <param name="execute">Action to perform.</param>
		/// <param name="canExecute">Condition that must be met prior to execution.  By default is TRUE.</param>
		public DeferedRelayCommand(Action execute, Func<bool> canExecute = null)
				: base(execute, canExecute)
		{
			_timer = new Timer(1000) { AutoReset = false };

			_timer.Elapsed += (o, e) =>
			{
				try
				{
					// Elapsed fires on a thread-pool thread, so the action is marshalled to the UI
					// dispatcher; with no current Application it is silently skipped.
					System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
					{
						base.Execute(null);
					}));
				}
				catch (Exception ex) { ex.Log("DeferedRelayCommand.Timer.Elapsed"); };
				// AutoReset is false, so the timer already stopped; this keeps Enabled false for
				// the next Execute.
				_timer.Stop();
			};
		}

		/// <summary>
		/// Starts a 1 second countdown before executing the action. Each subsequent
		/// call to this method will stop the timer and start a new 1 second countdown.
		/// </summary>
		/// <param name="parameter">Not used, for compliance with RelayCommand.</param>
		public override void Execute(object parameter)
		{
			// Stopping before Start restarts the full one-second wait, so only the last call in a
			// burst runs.
			if (_timer.Enabled == true)
			{
				_timer.Stop();
			}

			_timer.Start();
		}
	}
}
