/*
 * Settings for running a task: progress sink, rethrow flag, and a cancellation source created per
 * instance but replaceable.
 */
using System.Threading;
using Soltenor.Core.Tasks.TaskProgress;

namespace Soltenor.Core.Tasks
{
	public class TaskCriteria
	{
		public IProgress Progress { get; set; }

		public CancellationTokenSource CancellationTokenSource { get; set; }

		public bool ShouldRethrowExceptions { get; set; }

		public TaskCriteria()
		{
			CancellationTokenSource = new CancellationTokenSource();
		}
	}
}
