/*
 * Supplies the check factories that belong to a given check part type.
 */
using System.Collections.Generic;
using Soltenor.Core.Domain.Enums;


namespace Soltenor.Core.Checking.Factories.Interfaces
{
  public interface ICheckFactoryCreator
  {
    IEnumerable<ICheckFactory> GetCheckFactories(CheckPartType partType);
  }
}
