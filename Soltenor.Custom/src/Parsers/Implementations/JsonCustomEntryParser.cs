/*
 * Reads a JSON custom-checks export into entries and replaces an "ALL" target-language marker with
 * every available language code.
 */
namespace Soltenor.Custom.Parsers.Implementations
{
    using System.Linq;
    using Core.AppSettings.SpecificSettings.Custom;
    using Models;
    using Utilities.Serialization;
    using System.Collections.Generic;


    class JsonCustomEntryParser : Interfaces.ICustomEntryParser
    {
        private readonly string _filePath;
        private readonly IJsonSerializationService _serializationService;

        private readonly List<object> _allLanguages;

        public JsonCustomEntryParser(
            string filePath,
            IJsonSerializationService serializationService,
            List<object> allLanguages)
        {
            _filePath = filePath;
            _serializationService = serializationService;
            this._allLanguages = allLanguages;
        }

        public IEnumerable<CustomCheckEntry> Parse()
        {
            CustomChecksExportContainer allCustomChecks =
                this._serializationService
                    .Deserialized<CustomChecksExportContainer>(this._filePath);

            // A missing container, settings, entries wrapper or entries list each give an empty
            // sequence rather than null.
            if (allCustomChecks?.Settings?.Entries?.Value == null)
            {
                return Enumerable.Empty<CustomCheckEntry>();
            }

            // Entries are changed in place, so the list returned is the one held by the
            // deserialized container.
            foreach (CustomCheckEntry entry in allCustomChecks.Settings.Entries.Value)
            {
                this.ExpandAllLanguages(entry);
            }

            return allCustomChecks.Settings.Entries.Value;
        }

        private void ExpandAllLanguages(CustomCheckEntry entry)
        {
            if (entry.TargetLanguageIds?.Value == null)
            {
                return;
            }
            // If any item reads "ALL", as in ["ALL", "de-DE"], the whole list becomes every
            // available code, so the other items are dropped. Null items are passed over.
            if (entry.TargetLanguageIds.Value.Any(x => x?.ToString() == "ALL"))
            {
                entry.TargetLanguageIds.Value.Clear();
                // AddRange copies the codes into the entry's own list, so clearing that list later
                // leaves the shared language list intact.
                entry.TargetLanguageIds.Value.AddRange(this._allLanguages);
            }
        }
    }
}
