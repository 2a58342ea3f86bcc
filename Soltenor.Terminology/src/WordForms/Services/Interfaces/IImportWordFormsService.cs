/*
 * Contract that reads word forms from the file at the given path.
 */
using System.Collections.Generic;

using Soltenor.Terminology.WordForms.Models;

namespace Soltenor.Terminology.WordForms.Services.Interfaces
{
    public interface IImportWordFormsService
    {
        List<WordForm> Import(string filePath);
    }
}
