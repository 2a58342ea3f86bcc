/*
 * Lexeme kinds for power search: Plain, the Not, And and Or operators, and Open and Close, with
 * Unknown as the default zero value.
 */
namespace Soltenor.Core.Checking.Services.Searchers.PowerSearch
{
	internal enum PowerLexemeType
	{
		Unknown,
		Plain,
		Not,
		And,
		Or,
		Open,
		Close
	}
}
