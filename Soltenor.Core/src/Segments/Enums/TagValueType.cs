/*
 * Two tag value kinds, MainValue and AlternativeValue, with default values 0 and 1.
 */
namespace Soltenor.Core.Segments.Enums
{
	public enum TagValueType
	{ 
		MainValue,
		AlternativeValue
	}
}
