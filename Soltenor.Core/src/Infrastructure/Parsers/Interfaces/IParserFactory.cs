/*
 * Returns the IParser for a given import path.
 */
namespace Soltenor.Core.Infrastructure.Parsers.Interfaces
{
    public interface IParserFactory
    {
        IParser GetParser(string importPath);
    }
}
