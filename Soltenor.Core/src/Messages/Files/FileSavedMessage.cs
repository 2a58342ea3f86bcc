/*
 * FileMessage subtype that also carries changed position strings. The list reference is stored as
 * given, so later changes to that list show through.
 */
using System.Collections.Generic;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;

namespace Soltenor.Core.Messages.Files
{
    public class FileSavedMessage : FileMessage
    {
        public  List<string> ChangedPositions { get; private set; }

        public FileSavedMessage(IBlFile file, List<string> changedPositions) : base(file)
        {
  
            ChangedPositions = changedPositions;

        }
    }
}
