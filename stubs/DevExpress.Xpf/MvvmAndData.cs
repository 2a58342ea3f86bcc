// Stand-in for DevExpress.Mvvm.Native (EnumerableExtensions.ForEach) and DevExpress.Data.Filtering (CriteriaOperator, BinaryOperator):
// a criteria operator tells which rows a grid's FilterCriteria lets through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm.Native
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}

namespace DevExpress.Data.Filtering
{
    /// <summary>A grid filter condition.</summary>
    public abstract class CriteriaOperator
    {
        /// <summary>Whether the row meets the condition.</summary>
        internal abstract bool Fit(object row);
    }

    /// <summary>
    /// Only the six comparisons are defined here; DevExpress's BinaryOperatorType also has
    /// arithmetic and bitwise operators.
    /// </summary>
    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual }

    /// <summary>Compares the named property with a value: [PropertyName] op Value.</summary>
    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { PropertyName = propertyName; Value = value; OperatorType = type; }
        public string PropertyName { get; }
        public object Value { get; }
        public BinaryOperatorType OperatorType { get; }
        /// <summary>
        /// Writes the enum name, as in [Age] Greater 30, unlike DevExpress, whose criteria text
        /// uses operator signs, as in [Age] &gt; 30.
        /// </summary>
        public override string ToString() => $"[{PropertyName}] {OperatorType} {Value}";

        internal override bool Fit(object row)
        {
            var value = row?.GetType().GetProperties().FirstOrDefault(p => p.Name == PropertyName)?.GetValue(row);
            switch (OperatorType)
            {
                case BinaryOperatorType.Equal: return Equals(value, Value);
                case BinaryOperatorType.NotEqual: return !Equals(value, Value);
                case BinaryOperatorType.Greater: return Comparer.Default.Compare(value, Value) > 0;
                case BinaryOperatorType.Less: return Comparer.Default.Compare(value, Value) < 0;
                case BinaryOperatorType.LessOrEqual: return Comparer.Default.Compare(value, Value) <= 0;
                default: return Comparer.Default.Compare(value, Value) >= 0;
            }
        }
    }
}
