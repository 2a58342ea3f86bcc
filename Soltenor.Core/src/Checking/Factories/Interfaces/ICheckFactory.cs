using System;
using System.Collections.Generic;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Core.Checking.Factories.Interfaces
{
    /// <summary>
    /// Builds the check of one part for a language pair.
    /// </summary>
    public interface ICheckFactory
    {
        ICheck CreateCheck(CheckCriteria criteria);
        CheckPartType PartType { get; }
        bool IsActive { get; }
        IReadOnlyList<Guid> GetProducedErrorKindIds();
    }
}
