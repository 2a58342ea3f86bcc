/*
 * Parses an import file into a sequence of string-array rows, and exposes its ImportPath along
 * with the IsFirstLineFiction and IsAutoMappingEnabled flags.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Infrastructure.Parsers.Interfaces
{
    public interface IParser
    {
        bool IsFirstLineFiction { get; }
        string ImportPath { get; }
        bool IsAutoMappingEnabled { get; }
        IEnumerable<string[]> Parse();
    }
}
