/*
 * Declares writing a new file at a given path from a sequence of Transifex download translation
 * strings.
 */
using System.Collections.Generic;

using Soltenor.CloudIntegration.Results.Transifex;

namespace Soltenor.CloudIntegration.Services.Interfaces
{
    public interface IXlsSaver
    {
        void CreateNewFile(string path, IEnumerable<TransifexDownloadTranslationString> translationStrings);
    }
}
