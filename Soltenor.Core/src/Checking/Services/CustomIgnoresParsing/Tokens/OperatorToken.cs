/*
 * Token carrying one parsed operator type, created by BooleanExpressionParser and read by
 * ExpressionTree.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Tokens
{
    internal class OperatorToken : Token
    {
        public Enums.OperatorType Type { get; private set; }

        public OperatorToken(Enums.OperatorType type)
        {
            Type = type;
        }
    }
}
