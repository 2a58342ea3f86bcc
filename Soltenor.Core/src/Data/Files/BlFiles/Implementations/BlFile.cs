/*
 * Holds a bilingual file as a list of units, each of which points back to the file and knows its
 * position in it. Modification is judged from the units' source and target segments. UpdateSaved
 * calls Save on all of them on a worker thread.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;

namespace Soltenor.Core.Data.Files.BlFiles.Implementations
{
    /// <summary>
    /// A loaded bilingual file; its units are numbered in order and point back to it.
    /// </summary>
    public class BlFile : IBlFile
    {
        public BlFile(string fullName, IList<ITranslationUnit> translationUnits, LanguagePair languages)
        {
            FullName = fullName;
            // Copies the given list, so later changes to the caller's list do not reach the file.
            // Indexes follow this copy's order, with the first unit getting 0.
            TranslationUnits = translationUnits.ToList();
            Languages = languages;
            for (var i = 0; i < TranslationUnits.Count; i++)
            {
                TranslationUnits[i].File = this;
                TranslationUnits[i].Index = i;
            }
        }

        public string FullName { get; private set; }
        public string FileName => Path.GetFileName(FullName);
        /// <summary>
        /// True as soon as any unit has changes in either segment, and false for a file with no
        /// units.
        /// </summary>
        public bool IsModified => TranslationUnits.Any(tu => tu.Target.HasChanges || tu.Source.HasChanges);
        /// <summary>
        /// Virtual so that a derived file can report another status; IsLoaded follows it.
        /// </summary>
        public virtual BlFileLoadStatus Status => BlFileLoadStatus.Loaded;
        public bool IsLoaded => Status == BlFileLoadStatus.Loaded;
        public List<ITranslationUnit> TranslationUnits { get; private set; }
        public LanguagePair Languages { get; protected set; }
        public bool IsProtected { get; set; }

        public void UpdateLanguages(LanguagePair languagePair)
        {
            Languages = languagePair;
        }

        public Task UpdateSaved()
        {
            // Runs on the thread pool; the returned task completes after every unit's source and
            // target have been saved.
            return Task.Run(() =>
            {
                foreach (var tu in TranslationUnits)
                {
                    tu.Source.Save();
                    tu.Target.Save();
                }
            });
        }

        public int GetWordsCount()
        {
            return TranslationUnits.Sum(tu => tu.GetWordCount());
        }
    }
}
