/*
 * Abstract base for file messages: holds one file, set only through a derived constructor.
 */
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Messages.Files
{
    public abstract class FileMessage
    {
        public IBlFile File { get; private set; }

        protected FileMessage(IBlFile file)
        {
            File = file;
        }
    }
}
