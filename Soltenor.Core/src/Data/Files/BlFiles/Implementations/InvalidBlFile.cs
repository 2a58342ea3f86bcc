/*
 * Represents a file that failed to load. It starts with no translation units and an unresolved
 * language pair, and carries a fixed load status plus an error message.
 */
using System.Linq;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Utilities.Languages;
using Soltenor.Core.Segments;

namespace Soltenor.Core.Data.Files.BlFiles.Implementations
{
    public class InvalidBlFile : BlFile, IInvalidBlFile
    {
        public InvalidBlFile(string path, BlFileLoadStatus status, string errorMessage) : base(path, Enumerable.Empty<ITranslationUnit>().ToList(), LanguagePair.Unresolved)
        {
            _status = status;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Runs the first constructor, then replaces the Unresolved pair with the given one, for
        /// failures where the languages are already known.
        /// </summary>
        public InvalidBlFile(LanguagePair pair, string path, BlFileLoadStatus status, string errorMessage) : this(path, status, errorMessage)
        {
            Languages = pair;
        }

        //Fields //////////////////////////////////////////////////////
        
        private readonly BlFileLoadStatus _status;

        //Properties //////////////////////////////////////////////////
        public override BlFileLoadStatus Status => _status;
        /// <summary>
        /// Descriptive message on why XML file couldn't be parsed
        /// </summary>
        public string ErrorMessage { get; private set; }
    }
}
