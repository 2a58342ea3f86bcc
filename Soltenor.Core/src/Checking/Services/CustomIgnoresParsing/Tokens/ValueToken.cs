/*
 * Token naming a variable; ExpressionTree looks this name up in its dictionary, treating an
 * unknown name as false.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Tokens
{
    internal class ValueToken : Token
    {
        public string VariableName { get; private set; }
        public ValueToken(string variableName)
        {
            VariableName = variableName;
        }
    }
}
