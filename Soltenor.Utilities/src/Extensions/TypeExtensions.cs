/*
 * Reflection helpers that return the single attribute of a given type on a type or property,
 * inherited ones included. They return null when there is none, and SingleOrDefault throws
 * InvalidOperationException when several are found.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Soltenor.Utilities.Extensions
{
    public static class TypeExtensions
    {
        public static TAttribute GetAttribute<TAttribute>(this Type type) where TAttribute : Attribute
        {
            return type.GetCustomAttributes(typeof(TAttribute), true).SingleOrDefault() as TAttribute;
        }

        public static TAttribute GetAttribute<TAttribute>(this PropertyInfo property) where TAttribute : Attribute
        {
            return property.GetCustomAttributes(typeof(TAttribute), true).SingleOrDefault() as TAttribute;
        }
    }
}
