// Stand-in for DevExpress.Mvvm.Native (EnumerableExtensions.ForEach) and DevExpress.Data.Filtering (CriteriaOperator, BinaryOperator).
using System;
using System.Collections.Generic;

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
    public abstract class CriteriaOperator { }

    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual }

    /// <summary>Compares the named property with a value: [PropertyName] op Value.</summary>
    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type) { PropertyName = propertyName; Value = value; OperatorType = type; }
        public string PropertyName { get; }
        public object Value { get; }
        public BinaryOperatorType OperatorType { get; }
        public override string ToString() => $"[{PropertyName}] {OperatorType} {Value}";
    }
}
