/*
 * Data holder for one word row: locale id, base word, case sensitivity, and the soft-delete flag
 * and modification time.
 */
using System;

namespace Soltenor.DataStorage.Models.MigrationModels
{
    internal class NewWordModel
    {
        public Guid Id { get; set; }

        public int Lcid { get; set; }

        public string BaseWord { get; set; }

        public bool IsCaseSensitive { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime ModifiedDateTime { get; set; }
    }
}
