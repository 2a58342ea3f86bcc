/*
 * Exported through MEF as IBooleanExpressionsParser, it turns a space-separated expression of
 * variable names, AND, OR and parentheses into nested tokens and evaluates them with an
 * ExpressionTree against the given variable values. Words are split on spaces only, so brackets
 * stay attached to their words, as in "(A AND B)". A word starting with '(' opens a group that
 * runs until bracket counts balance; that group is cut out, stripped of its outer brackets and
 * parsed recursively. Any other word that is not exactly AND or OR becomes a variable name.
 */
namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Parsers
{
    [System.ComponentModel.Composition.Export(typeof(IBooleanExpressionsParser))]
    internal class BooleanExpressionParser : IBooleanExpressionsParser
    {
        #region Fields

        private const char OpenBracket = '(';
        private const char CloseBracket = ')';
        /// <summary>
        /// Matching is exact and case-sensitive, so "and" is read as a variable name.
        /// </summary>
        private readonly string[] _operators = new string[] { "AND", "OR" };

        #endregion

        #region Methods

        public bool CalculateExpressionValue(string expression, System.Collections.Generic.Dictionary<string, bool> variableValues)
        {
            var tree = new ExpressionTrees.ExpressionTree(Tokenize(expression), variableValues);
            return tree.CalculateValue();
        }

        private Tokens.ExpressionToken Tokenize(string expression)
        {
            // Empty entries are dropped, so repeated spaces do not create empty words.
            var primitives = System.Linq.Enumerable.ToList(expression.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
            return new Tokens.ExpressionToken(ParsePrimitives(System.Linq.Enumerable.ToList(primitives)));
        }

        private System.Collections.Generic.List<Tokens.Token> ParsePrimitives(System.Collections.Generic.List<string> primitives)
        {
            var tokens = new System.Collections.Generic.List<Tokens.Token>();

            for (int i = 0; i < primitives.Count; i++)
            {
                var primitive = primitives[i];

                if (System.Linq.Enumerable.Contains(_operators, primitive))
                {
                    tokens.Add(new Tokens.OperatorToken(GetOperatorType(primitive)));
                }
                else if (primitive.StartsWith(OpenBracket.ToString()))
                {
                    // Example: for "(A AND B) OR C", the words "(A", "AND", "B)" give counts 1, 0
                    // and -1, so the group ends at index 2 and "OR" is read next. If the brackets
                    // never balance, the group runs to the last word.
                    var startBracketIndex = i;
                    var endBracketIndex = i;
                    // Every bracket at a word's start or end counts, so a single word that both
                    // opens and closes, such as "(A)", is a whole group, and "B))" closes two.
                    var numberOfNotClosedBrackets = CountBrackets(primitive);

                    for (int k = i + 1; k < primitives.Count && numberOfNotClosedBrackets > 0; k++)
                    {
                        numberOfNotClosedBrackets += CountBrackets(primitives[k]);
                        endBracketIndex = k;
                    }

                    // The group is copied into a new list, so TrimBrackets edits the copy and
                    // leaves primitives unchanged.
                    var expressionPrimitives = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(primitives, startBracketIndex), endBracketIndex - startBracketIndex + 1));
                    expressionPrimitives = TrimBrackets(expressionPrimitives);

                    tokens.Add(new Tokens.ExpressionToken(ParsePrimitives(expressionPrimitives)));
                    // The loop's own increment then moves past the group's last word.
                    i = endBracketIndex;
                }
                else
                {
                    tokens.Add(new Tokens.ValueToken(primitive));
                }
            }

            return tokens;
        }

        /// <summary>
        /// Only called for words already found in _operators, so the default branch is not reached
        /// from ParsePrimitives.
        /// </summary>
        private Enums.OperatorType GetOperatorType(string operatorString)
        {
            switch (operatorString)
            {
                case "OR":
                    return Enums.OperatorType.Or;
                case "AND":
                    return Enums.OperatorType.And;
                default:
                    throw new System.ArgumentException("Unknown operator", "operatorString");
            }
        }

        private static int CountBrackets(string primitive)
        {
            // Leading '(' count minus trailing ')' count: "((A)" gives 2 - 1 = 1 and "B)" gives 0
            // - 1 = -1.
            return primitive.Length - primitive.TrimStart(OpenBracket).Length - (primitive.Length - primitive.TrimEnd(CloseBracket).Length);
        }

        /// <summary>
        /// Strips the group's own '(' from the first word and its ')' from the last one, so
        /// "((A" becomes "(A" and a nested group stays a group.
        /// </summary>
        private static System.Collections.Generic.List<string> TrimBrackets(System.Collections.Generic.List<string> primitives)
        {
            // The first word always starts with '(', since a group is only opened by such a word,
            // so one character can be cut without checking.
            primitives[0] = primitives[0].Substring(1);

            var lastElement = primitives[primitives.Count - 1];
            if (lastElement.EndsWith(CloseBracket.ToString()))
            {
                primitives[primitives.Count - 1] = lastElement.Substring(0, lastElement.Length - 1);
            }

            return primitives;
        }

        #endregion
    }
}
