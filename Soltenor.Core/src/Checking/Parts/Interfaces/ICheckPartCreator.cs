/*
 * Contract that enumerates the available check parts.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Checking.Parts.Interfaces
{
  public interface ICheckPartCreator
  {
    IEnumerable<ICheckPart> GetParts();
  }
}
