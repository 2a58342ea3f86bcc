/*
 * Yields, in order, the SQL that creates word-form storage: a Words table of base words per
 * language and a WordForms table of their forms, linked by WordId. The constraint script comes
 * last because it needs both tables to exist.
 */
using System.Collections.Generic;
using Soltenor.DataStorage.Schemas;

namespace Soltenor.Terminology.WordForms.Storage {
    public class WordFormsDatabaseSchema : IStorageSchema {
        public IEnumerable<string> GetCreationScripts() {
            yield return @"CREATE TABLE Words
                            (
                                Id UNIQUEIDENTIFIER NOT NULL,
                                Lcid INT NOT NULL,
                                BaseWord NVARCHAR(250) NOT NULL,
                                IsCaseSensitive BIT NOT NULL,
                                ModifiedDateTime DATETIME DEFAULT GETDATE() NOT NULL,
                                IsDeleted BIT NOT NULL,
                                PRIMARY KEY (Id)
                            )";

            // The index covers lookups by language, base word and case sensitivity. It is not
            // unique, so the same combination can appear in more than one row.
            yield return "CREATE INDEX WordsForm__Index ON Words (Lcid, BaseWord, IsCaseSensitive)";

            // When an insert omits ModifiedDateTime, GETDATE() fills it. IsDeleted is a required
            // flag kept on the row.
            yield return @"CREATE TABLE WordForms
                            (
                                Id UNIQUEIDENTIFIER NOT NULL,
                                WordId UNIQUEIDENTIFIER NOT NULL,
                                Form NVARCHAR(250) NOT NULL,
                                IsCorrect BIT NOT NULL,
                                ModifiedDateTime DATETIME DEFAULT GETDATE() NOT NULL,
                                IsDeleted BIT NOT NULL,
                                PRIMARY KEY (Id)
                            )";

            yield return @"ALTER TABLE WordForms
                           ADD CONSTRAINT FK_WordForms_Words
                           FOREIGN KEY (WordId) REFERENCES Words(Id)";
        }
    }
}
