/*
 * Computes a weighted edit distance between two sequences and records which positions in each
 * differ. The constructor fills a distance table, fully for short input or only in a diagonal band
 * for long input of similar length. It then walks back from the last cell to collect marked,
 * excess and replaced positions, and all result properties are set there. FirstIndexToSecond maps
 * unmarked positions from the first sequence to the second, and MassDiff diffs every sequence
 * against the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltenor.Utilities.Algorithms.VagnerFisher
{
  public class VagnerFisherDiff<T>
  {
    /// <summary>
    /// Half-width of the band of columns filled around the diagonal in long comparisons.
    /// </summary>
    private readonly int _maxDiffForUkkonenCut;

    private readonly int _firstLen;
    private readonly int _secondLen;
    private readonly IDistanceMatrix _distanceMatrix;
    public delegate int Replace(T first, T second);
    /// <summary>
    /// Cost of dropping one element; it is also charged for elements that appear only in the second
    /// sequence.
    /// </summary>
    public delegate int Remove(T element);

    public List<T> FirstSequence { get; private set; }
    public List<T> SecondSequence { get; private set; }

    public VagnerFisherDiff(IEnumerable<T> firstSeq, IEnumerable<T> secondSeq)
      : this(firstSeq, secondSeq, EqualityComparer<T>.Default) { }

    public VagnerFisherDiff(IEnumerable<T> firstSeqEnum, IEnumerable<T> secondSeqEnum, IEqualityComparer<T> equalityComparer)
      : this(firstSeqEnum, secondSeqEnum, equalityComparer, DefaultReplace, DefaultRemove, 1000, 20) { }

    public VagnerFisherDiff(IEnumerable<T> firstSeqEnum, IEnumerable<T> secondSeqEnum, IEqualityComparer<T> equalityComparer, Replace replace, Remove remove, int maxLengthForSmartDiff, int maxDiffForUkkonenCut)
    {
      Distance = Int32.MaxValue;

      FirstSequence = firstSeqEnum.ToList();
      SecondSequence = secondSeqEnum.ToList();
      _firstLen = FirstSequence.Count;
      _secondLen = SecondSequence.Count;

      _maxDiffForUkkonenCut = maxDiffForUkkonenCut;

      var useUkkonen = false;
      // Only the longer length is checked against the limit. Within the limit the full table is
      // filled. Beyond it, a length gap of at most maxDiffForUkkonenCut uses the band, and a
      // larger gap marks every element as excess without building a table. With the default
      // limits, 1500 against 1510 uses the band, and 1500 against 1600 marks everything.
      if (Math.Max(_firstLen, _secondLen) > maxLengthForSmartDiff)
      {
        if (Math.Abs(_firstLen - _secondLen) <= maxDiffForUkkonenCut)
        {
          useUkkonen = true;
        }
        else
        {
          MarkAllAsExcess(remove);
          return;
        }
      }

      _distanceMatrix = useUkkonen ?
        (IDistanceMatrix)new LazyDistanceMatrix() :
        new NaiveDistanceMatrix(_firstLen + 1, _secondLen + 1);

      InitDistanceMatrix(remove);
      if (useUkkonen)
        StripeFillDistanceMatrix(equalityComparer, replace, remove);
      else
        NaiveFillDistanceMatrix(equalityComparer, replace, remove);

      Distance = _distanceMatrix[FirstSequence.Count, SecondSequence.Count];

      FirstMarkedIndicies = new List<int>();
      SecondMarkedIndicies = new List<int>();
      FirstExcessIndicies = new List<int>();
      SecondExcessIndicies = new List<int>();
      Replacings = new List<Tuple<T, T>>();
      var i = FirstSequence.Count;
      var j = SecondSequence.Count;
      // The walk prefers a free match, then a replace, then dropping from the first sequence, then
      // dropping from the second, one cell at a time. Example: abc against abd with unit costs has
      // distance 1. At the last cell c differs from d and the replace cost fits, so index 2 is
      // marked in both sequences and (c, d) is recorded.
      while (i > 0 && j > 0)
      {
        var curDist = _distanceMatrix[i, j];

        if (curDist == (_distanceMatrix[i - 1, j - 1])
          && equalityComparer.Equals(FirstSequence[i - 1], SecondSequence[j - 1]))
        {
          i--;
          j--;
        }
        else if (curDist == (_distanceMatrix[i - 1, j - 1] + replace(FirstSequence[i - 1], SecondSequence[j - 1])))
        {
          FirstMarkedIndicies.Add(--i);
          SecondMarkedIndicies.Add(--j);
          Replacings.Add(new Tuple<T, T>(FirstSequence[i], SecondSequence[j]));
        }
        else if (curDist == (_distanceMatrix[i - 1, j] + remove(FirstSequence[i - 1])))
        {
          FirstMarkedIndicies.Add(--i);
          FirstExcessIndicies.Add(i);
        }
        else if (curDist == (_distanceMatrix[i, j - 1] + remove(SecondSequence[j - 1])))
        {
          SecondMarkedIndicies.Add(--j);
          SecondExcessIndicies.Add(j);
        }
      }
      // Once one sequence is used up, everything left in the other is excess.
      while (i > 0)
      {
        FirstMarkedIndicies.Add(--i);
        FirstExcessIndicies.Add(i);
      }
      while (j > 0)
      {
        SecondMarkedIndicies.Add(--j);
        SecondExcessIndicies.Add(j);
      }

      // Marked lists are put in ascending order; the excess lists and Replacings stay in the
      // walk's descending order.
      FirstMarkedIndicies.Reverse();
      SecondMarkedIndicies.Reverse();
    }

    private void InitDistanceMatrix(Remove remove)
    {
      _distanceMatrix[0, 0] = 0;
      for (var i = 1; i <= FirstSequence.Count; i++)
        _distanceMatrix[i, 0] = _distanceMatrix[i - 1, 0] + remove(FirstSequence[i - 1]);

      for (var j = 1; j <= SecondSequence.Count; j++)
        _distanceMatrix[0, j] = _distanceMatrix[0, j - 1] + remove(SecondSequence[j - 1]);
    }

    private void StripeFillDistanceMatrix(IEqualityComparer<T> equalityComparer, Replace replace, Remove remove)
    {
      for (var i = 1; i <= _firstLen; i++)
      {
        // Row i is filled only for columns within maxDiffForUkkonenCut of i, and other cells are
        // never written, so only alignment paths inside that band are considered.
        var start = Math.Max(1, i - _maxDiffForUkkonenCut);
        var end = Math.Min(_secondLen, i + _maxDiffForUkkonenCut);
        for (var j = start; j <= end; j++)
        {
          if (equalityComparer.Equals(FirstSequence[i - 1], SecondSequence[j - 1]))
          {
            _distanceMatrix[i, j] = _distanceMatrix[i - 1, j - 1];
          }
          else
          {
            var substCost = _distanceMatrix[i - 1, j - 1] + replace(FirstSequence[i - 1], SecondSequence[j - 1]);
            var removeFirstCost = _distanceMatrix[i - 1, j] + remove(FirstSequence[i - 1]);
            var removeSecondCost = _distanceMatrix[i, j - 1] + remove(SecondSequence[j - 1]);
            _distanceMatrix[i, j] = Math.Min(substCost, Math.Min(removeFirstCost, removeSecondCost));
          }
        }
      }
    }

    private void NaiveFillDistanceMatrix(IEqualityComparer<T> equalityComparer, Replace replace, Remove remove)
    {
      for (var i = 1; i <= _firstLen; i++)
        for (var j = 1; j <= _secondLen; j++)
        {
          if (equalityComparer.Equals(FirstSequence[i - 1], SecondSequence[j - 1]))
          {
            _distanceMatrix[i, j] = _distanceMatrix[i - 1, j - 1];
          }
          else
          {
            var substCost = _distanceMatrix[i - 1, j - 1] + replace(FirstSequence[i - 1], SecondSequence[j - 1]);
            var removeFirstCost = _distanceMatrix[i - 1, j] + remove(FirstSequence[i - 1]);
            var removeSecondCost = _distanceMatrix[i, j - 1] + remove(SecondSequence[j - 1]);
            _distanceMatrix[i, j] = Math.Min(substCost, Math.Min(removeFirstCost, removeSecondCost));
          }
        }
    }

    private void MarkAllAsExcess(Remove remove)
    {
      // With no alignment, the distance is the cost of dropping every element of both sequences,
      // and every index is both marked and excess.
      Distance = FirstSequence.Sum(t => remove(t)) + SecondSequence.Sum(t => remove(t));
      FirstMarkedIndicies = Enumerable.Range(0, _firstLen).ToList();
      FirstExcessIndicies = Enumerable.Range(0, _firstLen).ToList();
      SecondMarkedIndicies = Enumerable.Range(0, _secondLen).ToList();
      SecondExcessIndicies = Enumerable.Range(0, _secondLen).ToList();
      Replacings = new List<Tuple<T, T>>();
    }

    public int Distance { get; private set; }

    private static int DefaultReplace(T first, T second)
    {
      return 1;
    }

    private static int DefaultRemove(T element)
    {
      return 1;
    }

    public List<int> FirstMarkedIndicies { get; private set; }
    /// <summary>
    /// These projections read the index lists lazily, so each enumeration maps indices to elements
    /// again.
    /// </summary>
    public IEnumerable<T> FirstMarked { get { return FirstMarkedIndicies.Select(i => FirstSequence[i]); } }

    public List<int> FirstExcessIndicies { get; private set; }
    public IEnumerable<T> FirstExcess { get { return FirstExcessIndicies.Select(i => FirstSequence[i]); } }

    public List<int> SecondMarkedIndicies { get; private set; }
    public IEnumerable<T> SecondMarked { get { return SecondMarkedIndicies.Select(i => SecondSequence[i]); } }

    public List<int> SecondExcessIndicies { get; private set; }
    public IEnumerable<T> SecondExcess { get { return SecondExcessIndicies.Select(i => SecondSequence[i]); } }

    public List<Tuple<T, T>> Replacings { get; private set; }

    public bool IsFirstMarked(int firstIndex)
    {
      return FirstMarkedIndicies.Contains(firstIndex);
    }

    /// <returns>Microsoft Word-style change tracking match index. Use FirstMarkedIndicies to determine what words are marked and are not matching.</returns>
    public int FirstIndexToSecond(int firstIndex)
    {
      // firstIndex may equal the first length, which maps to the end of the second sequence.
      if (firstIndex > _firstLen || firstIndex < 0)
      {
        throw new IndexOutOfRangeException(string.Format(
          "VagnerFisher.FirstIndexToSecond: Index {0} is more then max {1} or less then zero", 
          firstIndex, _firstLen));
      }

      if (FirstMarkedIndicies.Contains(firstIndex))
        throw new InvalidOperationException("Marked index conversion!");

      if (firstIndex == _firstLen) return _secondLen;

      // Marks in the first sequence before firstIndex are subtracted; then each second-sequence
      // mark at or before the running index pushes it one place further. Example: a x b against a
      // b marks first index 1, so index 2 maps to 1; a b against a y b marks second index 1, so
      // index 1 maps to 2.
      var marksBefore = 0;
      for (var i = 0; i < FirstMarkedIndicies.Count && FirstMarkedIndicies[i] < firstIndex; i ++)
        marksBefore--;

      var secondIndex = firstIndex + marksBefore;

      for (var i = 0; i < SecondMarkedIndicies.Count && SecondMarkedIndicies[i] <= secondIndex; i ++)
      {
        if (SecondMarkedIndicies[i] <= secondIndex)
          secondIndex++;
      }

      return secondIndex;
    }

    public static int[][] MassDiff(IEnumerable<IEnumerable<T>> sequences)
    {
      return MassDiff(sequences, EqualityComparer<T>.Default);
    }

    public static int[][] MassDiff(IEnumerable<IEnumerable<T>> sequences, IEqualityComparer<T> comparer)
    {
      return MassDiff(sequences, comparer, DefaultReplace, DefaultRemove);
    }

    public static int[][] MassDiff(IEnumerable<IEnumerable<T>> sequences, IEqualityComparer<T> comparer, Replace replaceCost, Remove removeCost)
    {
      var seqs = sequences.ToArray();
      // Empty input gives an empty array, and a single sequence has nothing to be compared with.
      if (seqs.Length == 0)
        return Array.Empty<int[]>();
      if (seqs.Length == 1)
        return new[] { Array.Empty<int>() };

      var excessMarks = new int[seqs.Length][];
      var refSequenceMarks = new HashSet<int>();
      // Every other sequence is diffed against the first, with the default limits of 1000 and 20.
      for (var i = 1; i < seqs.Length; ++i)
      {
        var diff = new VagnerFisherDiff<T>(seqs[0], seqs[i], comparer, replaceCost, removeCost, 1000, 20);
        foreach (var refMark in diff.FirstMarkedIndicies)
          refSequenceMarks.Add(refMark);
        excessMarks[i] = diff.SecondMarkedIndicies.ToArray();
      }

      // Slot 0 gets the union of reference indices marked by any comparison, in no fixed order
      // because it comes from a HashSet. Slot i gets sequence i's marked indices in ascending
      // order.
      excessMarks[0] = refSequenceMarks.ToArray();

      return excessMarks;
    }
  }
}
