/*
 * Writes object values into cells by row and column number, and saves the result to a path.
 */
namespace Soltenor.Core.Domain.XlsFiles.Interfaces
{
    public interface IXlsFile
    {
        void WriteCellValue(int row, int column, object value);
        void Save(string path);
    }
}
