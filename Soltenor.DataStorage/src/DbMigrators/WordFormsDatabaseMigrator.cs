/*
 * Copies words from an old store, which keeps each word's forms in comma-separated text columns,
 * into a newly created SqlCe database with separate Words and WordForms tables. Migrate first
 * picks a free target path. It then reads every row of the old Words table through the given
 * provider and turns each row into one word model plus one form model per listed form. Last, it
 * creates the new database and inserts words before forms inside a single transaction. The new
 * provider comes from the injected factory and is disposed when saving ends, and the returned path
 * is the file that was written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using Soltenor.DataStorage.Domain;
using Soltenor.DataStorage.Extensions;
using Soltenor.DataStorage.Factories;
using Soltenor.DataStorage.Models.MigrationModels;
using Soltenor.DataStorage.Providers;
using Soltenor.DataStorage.Schemas;
using Soltenor.Utilities.System;

namespace Soltenor.DataStorage.DbMigrators
{
    [Export(typeof(IDatabaseMigrator))]
    internal class WordFormsDatabaseMigrator : IDatabaseMigrator
    {
        /// <summary>
        /// SELECT * means the ordinal reads in CreateModel depend on the old table's column order.
        /// </summary>
        private const string OldDataQuery = "SELECT * FROM Words";
        /// <summary>
        /// Filled as table name, column list and value list, where the value list holds
        /// ToValidSqlValue literals rather than parameters.
        /// </summary>
        private const string InsertionQuery = "INSERT INTO [{0}] ({1}) VALUES({2})";
        /// <summary>
        /// SaveWords and SaveWordForms format their values in exactly these column orders.
        /// </summary>
        private const string WordModelColumns = "Id, Lcid, BaseWord, IsCaseSensitive, ModifiedDateTime, IsDeleted";
        private const string WordFormModelsColumns = "Id, WordId, Form, IsCorrect, ModifiedDateTime, IsDeleted";

        private readonly ISystemUtils _systemUtils;
        private readonly IDataProviderFactory _dataProviderFactory;

        [ImportingConstructor]
        public WordFormsDatabaseMigrator(ISystemUtils systemUtils, IDataProviderFactory dataProviderFactory)
        {
            _systemUtils = systemUtils;
            _dataProviderFactory = dataProviderFactory;
        }

        public string Migrate(IDataProvider oldProvider, string newPath)
        {
            if (_systemUtils.File.Exists(newPath))
            {
                // The requested name is never overwritten when a file already has it; a numbered
                // sibling name is chosen instead.
                newPath = CreateNewPath(newPath);
            }

            var dataToMigrate = GetOldData(oldProvider);
            SaveToNewDatabase(newPath, dataToMigrate);

            return newPath;
        }

        private string CreateNewPath(string path)
        {
            var directory = _systemUtils.Path.GetDirectory(path);
            var name = _systemUtils.Path.GetFileNameWithoutExtension(path);
            var ext = _systemUtils.Path.GetExtension(path);

            // The starting number is the count of files in the folder whose name contains the base
            // name, and it then climbs until a free name is found: with words.sdf and words1.sdf
            // present, count is 2 and words2.sdf is tried first, then words3.sdf if that exists.
            var count = _systemUtils.Directory.GetFiles(directory).Count(f => _systemUtils.Path.GetFileNameWithoutExtension(f).Contains(name));
            var newName = string.Format("{0}{1}{2}", name, count, ext);
            while (_systemUtils.File.Exists(_systemUtils.Path.Combine(directory, newName)))
            {
                newName = string.Format("{0}{1}{2}", name, ++count, ext);
            }

            return _systemUtils.Path.Combine(directory, newName);
        }

        private List<OldModel> GetOldData(IDataProvider oldProvider)
        {
            var models = new List<OldModel>();

            try
            {
                oldProvider.OpenConnection();
                using (var reader = oldProvider.ExecuteReader(OldDataQuery))
                {
                    while (reader.Read())
                    {
                        models.Add(CreateModel(reader));
                    }
                }
            }
            finally
            {
                // Closed in finally so a failed read still releases the old connection; the reader
                // has already been disposed by then.
                oldProvider.CloseConnection();
            }

            return models;
        }

        private static OldModel CreateModel(System.Data.IDataReader reader)
        {
            // Forms and IncorrectForms are read by name and become empty strings when NULL, so the
            // later Split does not meet a database null.
            var forms = reader["Forms"].ToValidNetValue() as string ?? string.Empty;
            var model = new OldModel
            {
                Id = reader.GetGuid(0),
                Lcid = reader.GetInt32(1),
                Word = reader.GetString(2),
                Forms = forms,
                IsCaseSensetive = reader.GetBoolean(4)
            };
            
            var incorrectForms = reader["IncorrectForms"];
            model.IncorrectForms = incorrectForms == DBNull.Value ? string.Empty : incorrectForms as string;

            return model;
        }

        private void SaveToNewDatabase(string newPath, List<OldModel> dataToMigrate)
        {
            // Models are built before the target file is touched, so a conversion error leaves any
            // file at newPath in place.
            var newModelsTuple = CreateNewModels(dataToMigrate);
            if (_systemUtils.File.Exists(newPath))
            {
                _systemUtils.File.Delete(newPath);
            }

            using (var provider = _dataProviderFactory.GetProvider(StorageType.SqlCe, newPath))
            {
                provider.CreateDatabase(new NewWordFormsDbSchema(), newPath);                

                provider.BeginTransaction();
                try
                {
                    // Words go in first so every form's WordId already exists in Words when the
                    // form row is inserted.
                    SaveWords(provider, newModelsTuple.Item1);
                    SaveWordForms(provider, newModelsTuple.Item2);
                    provider.CommitTransaction();
                }
                catch
                {
                    // Any insert failure undoes the whole batch and rethrows, leaving the created
                    // tables empty rather than half filled.
                    provider.RoolbackTransaction();
                    throw;
                }
            }
        }        

        private static List<NewWordFormModel> GetWordForms(OldModel model, bool isCorrect)
        {
            // Splits on commas and drops empty pieces without trimming, so "run,ran,, running"
            // gives run, ran and " running". Each form gets a new Guid, the owning word's Id and
            // the current UTC time.
            return (isCorrect ? model.Forms : model.IncorrectForms).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(m => new NewWordFormModel { Id = Guid.NewGuid(), WordId = model.Id, Form = m, IsCorrect = isCorrect, IsDeleted = false, ModifiedDateTime = DateTime.UtcNow })
                .ToList();
        }

        private static Tuple<List<NewWordModel>, List<NewWordFormModel>> CreateNewModels(List<OldModel> oldData)
        {
            var words = new List<NewWordModel>();
            var wordForms = new List<NewWordFormModel>();
            foreach (var model in oldData)
            {
                var newModel = new NewWordModel
                {
                    Id = model.Id,
                    BaseWord = model.Word,
                    Lcid = model.Lcid,
                    IsCaseSensitive = model.IsCaseSensetive,
                    IsDeleted = false,
                    ModifiedDateTime = DateTime.UtcNow
                };

                var correctModels = GetWordForms(model, true);
                var incorrectModels = GetWordForms(model, false);

                words.Add(newModel);
                wordForms.AddRange(correctModels.Union(incorrectModels));
            }

            return Tuple.Create(words, wordForms);
        }

        private static void SaveWords(IDataProvider provider, List<NewWordModel> words)
        {
            foreach (var word in words)
            {
                // Each value becomes a SQL literal: the Guid in quotes, an Lcid such as 1033 as
                // plain digits, booleans as 1 or 0, and the time to whole seconds.
                var values = string.Format("{0},{1},{2},{3},{4},{5}",
                    word.Id.ToValidSqlValue(),
                    word.Lcid.ToValidSqlValue(),
                    word.BaseWord.ToValidSqlValue(),
                    word.IsCaseSensitive.ToValidSqlValue(),
                    word.ModifiedDateTime.ToValidSqlValue(),
                    word.IsDeleted.ToValidSqlValue());

                var query = string.Format(InsertionQuery, "Words", WordModelColumns, values);
                provider.Execute(query);
            }
        }

        private static void SaveWordForms(IDataProvider provider, List<NewWordFormModel> wordForms)
        {
            foreach (var wordForm in wordForms)
            {
                var values = string.Format("{0},{1},{2},{3},{4},{5}", 
                    wordForm.Id.ToValidSqlValue(), 
                    wordForm.WordId.ToValidSqlValue(), 
                    wordForm.Form.ToValidSqlValue(),
                    wordForm.IsCorrect.ToValidSqlValue(),
                    wordForm.ModifiedDateTime.ToValidSqlValue(),
                    wordForm.IsDeleted.ToValidSqlValue());
                var query = string.Format(InsertionQuery, "WordForms", WordFormModelsColumns, values);

                // One statement per form, all inside the caller's transaction.
                provider.Execute(query);
            }
        }
    }
}
