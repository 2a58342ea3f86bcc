/*
 * Enumerates two operator kinds, And and Or, with default values 0 and 1.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Enums
{
	public enum OperatorType
	{
		And,
		Or
	}
}
