/*
 * Imports a check list file as a list of custom check entries: the injected factory picks a parser
 * from the import path, and the parse runs on a thread-pool task.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;
using Soltenor.Custom.Parsers.Interfaces;
using Soltenor.Custom.Services.Interfaces;

namespace Soltenor.Custom.Services.Implementations
{
    /// <summary>
    /// Reads a check list file off the calling thread with the parser its extension selects.
    /// </summary>
    [Export(typeof(ICustomEntryService))]
    internal class CustomEntryService : ICustomEntryService
    {
        private readonly ICustomEntryParserFactory _parserFactory;

        [ImportingConstructor]
        public CustomEntryService(ICustomEntryParserFactory parserFactory)
        {
            _parserFactory = parserFactory;
        }

        public Task<IEnumerable<CustomCheckEntry>> ImportAsync(string importPath)
        {
            // ToList enumerates the entries inside the task, so any deferred parsing also runs on
            // the pool thread rather than when the caller reads the result.
            return Task.Run(() => (IEnumerable<CustomCheckEntry>)_parserFactory.GetParser(importPath).Parse().ToList());
        }
    }
}
