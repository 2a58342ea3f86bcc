using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Data.Files.FileContainers.Implementations
{
    public class BlFileContainer : IBlFileContainer
    {
        /// <summary>
        /// CAT file entries
        /// </summary>
        public BlFileContainer(IEnumerable<IBlFile> files)
        {
            // The sequence is stored as given, not copied, so a lazy query is re-run on each read
            // of Entires until Join materializes it.
            _entries = files;
        }

        //Fields //////////////////////////////////////////////////////
        private IEnumerable<IBlFile> _entries;

        //Properties //////////////////////////////////////////////////
        /// <summary>
        /// Gets File entries for Current CAT File
        /// </summary>
        public IEnumerable<IBlFile> Entires => _entries;

        //Public Methods ///////////////////////////////////////////////
        /// <summary>
        /// Joins current container with container given as argument     
        /// </summary>
        /// <param name="containers">Container to join with</param>
        public void Join(IEnumerable<IBlFileContainer> containers)
        {
            // Materializing first means the joined result no longer depends on the original
            // sequence; joining an empty set of containers still converts the entries to a list.
            var list = _entries.ToList();
            foreach (var item in containers)
            {
                // Entries keep order: this container's own first, then each argument's in turn;
                // duplicates are kept.
                list.AddRange(item.Entires);
            }

            _entries = list;
        }

        /// <summary>
        /// Wraps a single file so it can be joined with other containers; a null file becomes a
        /// one-element sequence holding null.
        /// </summary>
        public static IBlFileContainer Box(IBlFile file)
        {
            return new BlFileContainer(new []{file});
        }
    }
}
