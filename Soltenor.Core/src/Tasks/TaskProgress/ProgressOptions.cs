/*
 * Progress display settings fixed at construction; each constructor chains to the parameterless
 * one, so type defaults to Indeterminate and message to null.
 */
namespace Soltenor.Core.Tasks.TaskProgress
{
	public class ProgressOptions
	{
		public ProgressType ProgressType { get; private set; }
		public string ProgressMessage { get; private set; }

		public ProgressOptions()
		{
			ProgressType = TaskProgress.ProgressType.Indeterminate;
		}

		public ProgressOptions(string message) : this()
		{
			ProgressMessage = message;
		}

		public ProgressOptions(string message, ProgressType progressType) : this(message)
		{
			ProgressType = progressType;
		}
	}
}
