/*
 * Holds the three lists Reconcile fills; each starts empty and is exposed through a getter only,
 * so callers add to it rather than replace it.
 */
using System.Collections.Generic;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Consistency
{
    public class ConsistencyReconcileResult
    {
        public List<ConsistencyError> Updated { get; } = new List<ConsistencyError>();

        public List<ConsistencyError> ToRemove { get; } = new List<ConsistencyError>();

        public List<ConsistencyError> ToAdd { get; } = new List<ConsistencyError>();
    }
}
