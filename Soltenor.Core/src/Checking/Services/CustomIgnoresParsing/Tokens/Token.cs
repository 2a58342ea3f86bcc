/*
 * Base of the parser tokens; the constructor sets TokenType from the exact runtime type, matching
 * only the three token classes, so ExpressionTree can switch on it.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Tokens
{
    internal abstract class Token
    {
        public Enums.TokenType TokenType { get; private set; }

        protected Token()
        {
            if (GetType() == typeof(OperatorToken)) TokenType = Enums.TokenType.Operator;
            if (GetType() == typeof(ValueToken)) TokenType = Enums.TokenType.Value;
            if (GetType() == typeof(ExpressionToken)) TokenType = Enums.TokenType.Expression;
        }
    }
}
