/*
 * Compares a scoped set of stored consistency errors with freshly computed ones, matching them by
 * GroupKey with ordinal comparison. A stored error whose key appears among the fresh ones is
 * updated in place and listed as Updated. A fresh error with no stored match goes to ToAdd, and
 * every other non-null stored error goes to ToRemove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.Checking.Errors;

namespace Soltenor.Consistency
{
    public static class ConsistencyRecheckReconciler
    {
        public static ConsistencyReconcileResult Reconcile(
            IEnumerable<ConsistencyError> stored, IEnumerable<ConsistencyError> fresh)
        {
            var result = new ConsistencyReconcileResult();
            var nonNullStored = stored.Where(e => e != null).ToList();
            var byKey = new Dictionary<string, ConsistencyError>(StringComparer.Ordinal);

            foreach (var error in nonNullStored)
            {
                // The first stored error for a key wins; later duplicates never match and so end
                // up in ToRemove.
                if (!byKey.ContainsKey(error.GroupKey))
                {
                    byKey.Add(error.GroupKey, error);
                }
            }

            var canonicalFresh = new List<ConsistencyError>();
            var byFreshKey = new Dictionary<string, int>(StringComparer.Ordinal);

            foreach (var error in fresh.Where(e => e != null))
            {
                // A repeated fresh key keeps its first position but takes the last error; e.g.
                // [X(k1), Y(k2), Z(k1)] becomes [Z, Y].
                if (byFreshKey.TryGetValue(error.GroupKey, out var index))
                {
                    canonicalFresh[index] = error;
                    continue;
                }

                byFreshKey.Add(error.GroupKey, canonicalFresh.Count);
                canonicalFresh.Add(error);
            }

            foreach (var error in canonicalFresh)
            {
                if (byKey.TryGetValue(error.GroupKey, out var existing))
                {
                    existing.UpdateFrom(error);
                    result.Updated.Add(existing);
                }
                else
                {
                    result.ToAdd.Add(error);
                }
            }

            foreach (var error in nonNullStored)
            {
                if (!result.Updated.Any(u => u == error))
                {
                    result.ToRemove.Add(error);
                }
            }

            return result;
        }
    }
}
