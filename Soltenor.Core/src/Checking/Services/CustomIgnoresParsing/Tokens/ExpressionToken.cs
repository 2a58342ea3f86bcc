/*
 * Token for a bracketed group, or for the whole expression, holding its tokens in order for
 * ExpressionTree.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Tokens
{
    internal class ExpressionToken : Token
    {
        public System.Collections.Generic.List<Token> Tokens { get; private set; }

        public ExpressionToken(System.Collections.Generic.List<Token> tokens)
        {
            Tokens = tokens;
        }
    }
}
