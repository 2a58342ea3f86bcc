/*
 * Enumerates three token kinds, Value, Operator and Expression, with default values 0 to 2.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Enums
{
	public enum TokenType
	{
		Value,
		Operator,
		Expression
	}
}
