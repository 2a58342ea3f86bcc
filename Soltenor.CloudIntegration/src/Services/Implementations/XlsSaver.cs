/*
 * Writes translation strings into a new spreadsheet, one row per string, and saves it to the given
 * path. The class is exported through MEF as the IXlsSaver implementation.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.Spreadsheet;
using Soltenor.CloudIntegration.Results.Transifex;
using Soltenor.CloudIntegration.Services.Interfaces;

namespace Soltenor.CloudIntegration.Services.Implementations
{
    [Export(typeof(IXlsSaver))]
    public class XlsSaver : IXlsSaver
    {
        public void CreateNewFile(string path, IEnumerable<TransifexDownloadTranslationString> translationStrings)
        {
            Workbook workbook = new Workbook();

            Worksheet worksheet = workbook.Worksheets.ActiveWorksheet;
            var i = 0;
            // Rows start at index 0 with no header row. Columns 0 to 3 hold source, translation,
            // key and context. An empty sequence still saves a workbook with an empty sheet.
            foreach (var trStr in translationStrings)
            {
                worksheet[i, 0].SetValue(trStr.SourceString);
                worksheet[i, 1].SetValue(trStr.Translation);
                worksheet[i, 2].SetValue(trStr.Key);
                worksheet[i, 3].SetValue(trStr.Context);
                i++;
            }

            workbook.SaveDocument(path);
        }
    }
}
