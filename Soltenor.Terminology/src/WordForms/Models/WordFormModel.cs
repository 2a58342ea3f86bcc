/*
 * Maps one spelling variant of a word to a row of the WordForms table, linked to its word by
 * WordId and flagged correct or incorrect.
 */
using System;
using System.Data.Linq.Mapping;
using Soltenor.DataStorage.Models;

namespace Soltenor.Terminology.WordForms.Models
{
    [Table(Name = "WordForms")]
    public class WordFormModel : BaseModel, ICloneable
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column(Name = "WordId")]
        public Guid WordId { get; set; }

        [Column(Name = "Form")]
        public string Form { get; set; }

        [Column(Name = "IsCorrect")]
        public bool IsCorrect { get; set; }

        public override bool IsNew { get; set; }

        /// <summary>
        /// Starts a new unsaved form with a fresh Id, IsNew set and a UTC modification stamp; the
        /// parameterless constructor leaves all of these at their defaults.
        /// </summary>
        public WordFormModel(Guid wordId)
        {
            Id = Guid.NewGuid();
            WordId = wordId;
            IsNew = true;
            ModifiedDateTime = DateTime.UtcNow;
        }

        public WordFormModel()
        {
        }

        /// <summary>
        /// Copies every column plus the base IsDeleted flag, so the copy keeps the source's Id.
        /// </summary>
        public object Clone()
        {
            return new WordFormModel
            {
                Id = Id,
                WordId = WordId,
                Form = Form,
                IsCorrect = IsCorrect,
                IsNew = IsNew,
                IsDeleted = IsDeleted,
                ModifiedDateTime = ModifiedDateTime
            };
        }
    }
}
