/*
 * Supplies the SQL scripts that create the word forms database: a Words table, an index on it, a
 * WordForms table, and a foreign key from WordForms to Words. The scripts are yielded lazily in
 * the order they must run, since the index and the key need their tables to exist.
 */
using System.Collections.Generic;

namespace Soltenor.DataStorage.Schemas
{
    internal class NewWordFormsDbSchema : IStorageSchema
    {
        public IEnumerable<string> GetCreationScripts()
        {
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

            // Index over the three columns used together to find a base word.
            yield return "CREATE INDEX WordsForm__Index ON Words (Lcid, BaseWord, IsCaseSensitive)";
                                
            // Each row points to a Words row through WordId; like Words, it carries a deletion
            // flag and a modification time defaulting to insert time.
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

            // Added as its own statement, after both tables exist.
            yield return @"ALTER TABLE WordForms
                           ADD CONSTRAINT FK_WordForms_Words
                           FOREIGN KEY (WordId) REFERENCES Words(Id)";



        }
    }
}
