/*
 * Base for stored models: the soft-delete flag and the modification time map to columns, and each
 * subclass decides when an instance counts as new.
 */
using System;
using System.Data.Linq.Mapping;

namespace Soltenor.DataStorage.Models
{
    public abstract class BaseModel
    {
        public abstract bool IsNew { get; set; }

        [Column(Name = "IsDeleted")]
        public bool IsDeleted { get; set; }
        [Column(Name = "ModifiedDateTime")]
        public DateTime ModifiedDateTime { get; set; }
    }
}
