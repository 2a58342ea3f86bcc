/*
 * Message carrying the tasks to track, their cancellation source and progress display options.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Soltenor.Core.Tasks.TaskProgress.Messages
{
	public class StartProgressMessage
	{
		public Task[] Tasks { get; set; }
		public CancellationTokenSource CancellationTokenSource { get; set; }
		public ProgressOptions ProgressOptions { get; set; }
	}
}
