/*
 * FileMessage subtype for a removed file; it adds no data of its own.
 */
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Messages.Files
{
    public class FileRemovedMessage : FileMessage
    {
        public FileRemovedMessage(IBlFile file) : base(file)
        {

        }

    }
}
