/*
 * Combinable case flags for a word, where No is zero and so means no flag is set. For example,
 * Upper | Title gives 1 + 4 = 5.
 */
using System;

namespace Soltenor.Core.Utils
{
	[Flags]
	public enum WordCaseState
	{
		No = 0,
		Upper = 1,
		Lower = 2,
		Title = 4
	}
}
