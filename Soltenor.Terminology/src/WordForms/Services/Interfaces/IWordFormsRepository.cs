/*
 * Disposable repository of stored word form models that can also list the forms linked to one word
 * identifier.
 */
using System;
using System.Collections.Generic;

using Soltenor.Core.AppSettings.Models;

using Soltenor.DataStorage.Repositories;

using Soltenor.Terminology.WordForms.Models;

namespace Soltenor.Terminology.WordForms.Services.Interfaces
{
    public interface IWordFormsRepository : IStorageRepository<WordFormModel>, IDisposable
    {
        IEnumerable<WordFormModel> GetForms(Guid wordId);
    }
}
