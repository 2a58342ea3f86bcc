/*
 * Data holder for a word whose forms and incorrect forms are each held in a single string, next to
 * its id, locale id and case flag.
 */
using System;

namespace Soltenor.DataStorage.Models.MigrationModels
{
    internal class OldModel
    {
        public Guid Id { get; set; }
        public int Lcid { get; set; }
        public string Word { get; set; }
        public string Forms { get; set; }
        public bool IsCaseSensetive { get; set; }
        public string IncorrectForms { get; set; }
    }
}
