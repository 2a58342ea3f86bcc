/*
 * Compares two lists of items under an EqualGroupComparer and reports, for each side, what the
 * other side cannot account for. That is items with no equal on the other side, plus surplus items
 * in groups that share a key. Items are collected with AddSource and AddTarget, and the first Get
 * call computes and caches the results. Adding after results were read clears both lists and every
 * cached result, so each comparison starts as a fresh batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soltenor.Utilities.Comparers;

namespace Soltenor.Core.Segments.Differs
{
    public class MatchDiffer<T, K> : IMatchDiffer<T, K>
    {
        private readonly EqualGroupComparer<T, K> _comparer;
        private readonly List<T> _source = new List<T>();
        private readonly List<T> _target = new List<T>();
        /// <summary>
        /// Tells the next Add call to reset both sides first.
        /// </summary>
        private bool _matchesCreated;
        private List<T> _unmatchedSourceRanges;
        private List<T> _unmatchedTargetRanges;
        private List<IGrouping<K, T>> _matchSourceGrouping;
        private List<IGrouping<K, T>> _matchTargetGrouping;

        public MatchDiffer(EqualGroupComparer<T, K> comparer)
        {
            _comparer = comparer;
        }


        public void AddSource(List<T> rangeMatches)
        {
            CheckMatchesCreation();
            _source.AddRange(rangeMatches);
        }


        public void AddTarget(List<T> rangeMatches)
        {
            CheckMatchesCreation();
            _target.AddRange(rangeMatches);
        }


        public List<T> GetSourceDifferences()
        {
            CreateMatched();
            return
                GetDifferences(_matchSourceGrouping, _matchTargetGrouping)
                    .Union(_unmatchedSourceRanges).ToList();
        }

        public List<T> GetTargetDifferences()
        {
            CreateMatched();
            return
                GetDifferences(_matchTargetGrouping, _matchSourceGrouping)
                    .Union(_unmatchedTargetRanges).ToList();
        }

        private void CreateMatched()
        {
            // Each cached value is built only when null, so repeated Get calls reuse it. An item
            // is unmatched when nothing on the other side equals it under the comparer. For
            // example, source 5, 5, 7 against target 5, 9 leaves 7 and 9 unmatched.
            _unmatchedSourceRanges = _unmatchedSourceRanges ??
                                     _source.Where(x => _target.All(tr => !_comparer.Equals(tr, x))).ToList();
            _unmatchedTargetRanges = _unmatchedTargetRanges ??
                                     _target.Where(x => _source.All(sr => !_comparer.Equals(sr, x))).ToList();

            // Except and Union use T's default equality, not the comparer, and they yield distinct
            // elements.
            _matchSourceGrouping = _matchSourceGrouping ??
                                   _source.Except(_unmatchedSourceRanges).GroupBy(x => _comparer.GroupValue(x)).ToList
                                       ();
            _matchTargetGrouping = _matchTargetGrouping ??
                                   _target.Except(_unmatchedTargetRanges).GroupBy(x => _comparer.GroupValue(x)).ToList
                                       ();

            _matchesCreated = true;
        }


        private void CheckMatchesCreation()
        {
            if (_matchesCreated)
            {
                ClearMatched();
                _matchesCreated = false;
            }
        }

        private void ClearMatched()
        {
            _unmatchedSourceRanges = null;
            _unmatchedTargetRanges = null;
            _matchSourceGrouping = null;
            _matchTargetGrouping = null;
            _source.Clear();
            _target.Clear();
        }


        private static List<T> GetDifferences(List<IGrouping<K, T>> source, List<IGrouping<K, T>> target)
        {
            var differences = new List<T>();
            foreach (var group in source)
            {
                var sourceCount = group.Count();
                // Single expects exactly one target group with this key, which holds when
                // comparer-equal items share a group value.
                var targetCount = target.Single(x => Equals(x.Key, group.Key)).Count();
                // In the example above, key 5 has two source items and one target item, so the
                // second source 5 is a difference; equal or smaller counts add nothing.
                if (sourceCount > targetCount)
                {
                    differences.AddRange(group.Skip(targetCount));
                }
            }
            return differences;
        }
    }
}
