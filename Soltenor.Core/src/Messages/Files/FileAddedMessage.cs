/*
 * FileMessage subtype for an added file; it adds nothing beyond the base file.
 */
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Messages.Files
{
    public  class FileAddedMessage : FileMessage
    {
        public FileAddedMessage(IBlFile file) : base(file)
        {

        }

    }
}
