/*
 * Five tag kinds, with Start, the first member, as the default zero value.
 */
namespace Soltenor.Core.Domain.Enums
{
	public enum TagKind
	{
		Start,
		End,
		Standalone,
		Undefined,
		TranslatorNote
	}
}
