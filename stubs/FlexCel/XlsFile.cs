// Stand-in for FlexCel's FlexCel.XlsAdapter.XlsFile, the .xls/.xlsx workbook; all work is in ExcelFile (Core.cs), over NPOI.
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    public class XlsFile : ExcelFile
    {
        /// <summary>An empty workbook with no sheets: call NewFile or Open.</summary>
        public XlsFile(bool allowOverwritingFiles) { }

        public XlsFile(string fileName, bool allowOverwritingFiles) { Open(fileName); }
    }
}
