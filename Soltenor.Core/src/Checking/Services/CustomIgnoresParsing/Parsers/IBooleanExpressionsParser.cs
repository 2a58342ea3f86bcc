/*
 * Evaluates an expression string to one bool, reading each variable's value from a dictionary
 * keyed by variable name.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Checking.Services.CustomIgnoresParsing.Parsers
{
    public interface IBooleanExpressionsParser
    {
        bool CalculateExpressionValue(string expression, Dictionary<string, bool> variableValues);
    }
}
