/*
 * Progress update payload: Current of Total steps plus display text.
 */
namespace Soltenor.Core.Tasks.TaskProgress.Messages
{
	public class ProgressMessage
	{
		public int Total { get; set; }
		public int Current { get; set; }
		public string ProgressText { get; set; }
	}
}
