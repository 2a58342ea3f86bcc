/*
 * Check categories numbered explicitly from 1 to 6, so no member has the default value 0.
 */
namespace Soltenor.Core.Domain.Enums
{
	public enum CheckPartType
	{
		Common = 1,
		Consistency = 2,
		Terminology = 3,
		Spelling = 4,
		Custom = 5,
		Grammar = 6
	}
}
