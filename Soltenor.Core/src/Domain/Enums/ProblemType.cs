/*
 * Two problem kinds, Spelling and Grammar, with default values 0 and 1.
 */
namespace Soltenor.Core.Domain.Enums
{
	public enum ProblemType
	{
		Spelling,
		Grammar
	}
}
