/*
 * Data holder for one word form row: the word it belongs to, its text, whether it is correct, and
 * the soft-delete and modification fields.
 */
using System;

namespace Soltenor.DataStorage.Models.MigrationModels
{
    internal class NewWordFormModel
    {
        public Guid Id { get; set; }

        public Guid WordId { get; set; }

        public string Form { get; set; }

        public bool IsCorrect { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime ModifiedDateTime { get; set; }
    }
}
