/*
 * Reflects over model types to map properties marked with ColumnAttribute to their column names,
 * caching that map per type. The other members build on the map to give a model's column-name
 * hashtable, its table name from TableAttribute, and its single primary key's name, value and
 * identity flag.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;
using Soltenor.DataStorage.Models;
using Soltenor.Utilities.Extensions;

namespace Soltenor.DataStorage.Extensions
{
    public static class ModelExtensions
    {
        /// <summary>
        /// Shared across threads; under contention GetOrAdd may run CreateDictionary more than once
        /// for a type, but only one result is kept per type.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<PropertyInfo, ColumnAttribute>> _attributesDictionary 
            = new ConcurrentDictionary<Type, Dictionary<PropertyInfo, ColumnAttribute>>();

        public static Dictionary<PropertyInfo, ColumnAttribute> GetAttributesDictionary(Type type)
        {
            return _attributesDictionary.GetOrAdd(type, CreateDictionary);
        }

        private static Dictionary<PropertyInfo, ColumnAttribute> CreateDictionary(Type type)
        {
            try
            {
                return type
                   .GetProperties()
                   .Select(p => new { p, a = p.GetAttribute<ColumnAttribute>() })
                   .Where(pa => pa.a != null)
                   .ToDictionary(pa => pa.p, pa => pa.a);
            }
            catch
            {
                // A reflection failure gives null, and that null is cached for the type like any
                // other result.
                return null;
            }
        }
        
        public static Hashtable ToHashtable(this BaseModel model)
        {
            var dict = GetAttributesDictionary(model.GetType());

            var table = new Hashtable();
            foreach (var kvp in dict)
            {
                var name = kvp.Value.Name;
                var value = kvp.Key.GetValue(model);

                // Keys are column names, not property names, and Hashtable.Add throws if two
                // properties map to the same column.
                table.Add(name, value);
            }
            return table;
        }

        public static string GetTableName(this BaseModel model)
        {
            return model.GetType().GetTableName();
        }

        public static string GetTableName(this Type type)
        {
            var tableAttribute = type.GetAttribute<TableAttribute>();
            // The type must carry a TableAttribute for its Name to be read.
            return tableAttribute.Name;
        }      

        public static string GetPrimaryKeyName(this Type type)
        {
            return type.GetPrimaryKeyValuePair().Value.Name;
        }

        public static string GetPrimaryKeyName(this BaseModel model)
        {
            return model.GetType().GetPrimaryKeyName();
        }

        public static object GetPrimaryKeyValue(this BaseModel model)
        {
            return model.GetType().GetPrimaryKeyValuePair().Key.GetValue(model);
        }

        public static bool IsPrimaryKeyIdentity(this BaseModel model)
        {
            return model.GetType().GetPrimaryKeyValuePair().Value.IsDbGenerated;
        }

        private static KeyValuePair<PropertyInfo, ColumnAttribute> GetPrimaryKeyValuePair(this Type type)
        {
            // Single demands exactly one column marked IsPrimaryKey, so a type with no key or a
            // composite key throws InvalidOperationException.
            return GetAttributesDictionary(type)
                .Single(x => x.Value.IsPrimaryKey);
        }
    }
}
