/*
 * Maps a base word to a row of the Words table, keyed by Id and holding its language code, text
 * and case-sensitivity flag.
 */
using System;
using System.Data.Linq.Mapping;
using Soltenor.DataStorage.Models;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.WordForms.Models
{
    [Table(Name = "Words")]
    public class WordModel : BaseModel, ICloneable
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column(Name = "Lcid")]
        public int Lcid { get; set; }

        [Column(Name = "BaseWord")]
        public string BaseWord { get; set; }

        [Column(Name = "IsCaseSensitive")]
        public bool IsCaseSensitive { get; set; }

        public override bool IsNew { get; set; }

        /// <summary>
        /// Every new word gets its own Id, an empty BaseWord and the unresolved language, so it can
        /// be used before any field is filled.
        /// </summary>
        public WordModel()
        {
            Id = Guid.NewGuid();
            BaseWord = string.Empty;
            Lcid = Language.Unresolved.Id;
            IsNew = true;
            ModifiedDateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// The constructor's fresh Id is overwritten here, so the clone keeps the source's Id and
        /// IsNew state.
        /// </summary>
        public object Clone()
        {
            return new WordModel
            {
                Id = Id,
                Lcid = Lcid,
                BaseWord = BaseWord,
                IsCaseSensitive = IsCaseSensitive,
                IsNew = IsNew,
                IsDeleted = IsDeleted,
                ModifiedDateTime = ModifiedDateTime
            };
        }
    }
}
