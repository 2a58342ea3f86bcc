/*
 * A progress reporter with a single Report call, plus the progress kinds Determinate and
 * Indeterminate.
 */
namespace Soltenor.Core.Tasks.TaskProgress
{
	public interface IProgress
	{
		void Report();
	}

	public enum ProgressType
	{
		Determinate,
		Indeterminate
	}
}
