/*
 * Takes source and target lists of matches and returns the differences for each side as lists of
 * the same element type.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Segments.Differs
{
	public interface IMatchDiffer<T, K>
	{
		void AddSource(List<T> rangeMatches);
		void AddTarget(List<T> rangeMatches);
		List<T> GetSourceDifferences();
		List<T> GetTargetDifferences();
	}
}
