/*
 * Runs one task or several under the given criteria and progress options. Both overloads return a
 * Task<bool> that the caller can await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Soltenor.Core.Tasks.TaskProgress.Service.Interfaces
{
	public interface IProgressService
	{
		Task<bool> RunProgressAsync(Task task, TaskCriteria criteria, ProgressOptions progressOptions);
		Task<bool> RunProgressAsync(IEnumerable<Task> tasks, TaskCriteria criteria, ProgressOptions progressOptions);
	}
}
