/*
 * Turns the rows of an IDataReader into hashtables or models. Every public method disposes the
 * reader it is given, so the reader cannot be reused afterwards. Models are filled by matching
 * each property's ColumnAttribute name to a column, and database NULL becomes null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Soltenor.DataStorage.Models;

namespace Soltenor.DataStorage.Extensions
{
    public static class DataReaderExtensions
    {
        public static List<Hashtable> ToHashtablesList(this IDataReader reader)
        {
            var hashtablesList = new List<Hashtable>();

            using (reader)
                while (reader.Read())
                {
                    var hashtable = new Hashtable(reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; ++i)
                        hashtable.Add(reader.GetName(i), reader.GetValue(i));
                    hashtablesList.Add(hashtable);
                }

            return hashtablesList;
        }

        public static List<T> ToModels<T>(this IDataReader reader) where T : BaseModel
        {
            using (reader)
            {
                var result = new List<T>();
                while (reader.Read())
                    result.Add(reader.CreateModel<T>());

                return result;
            }
        }

        public static T ToModel<T>(this IDataReader reader) where T : BaseModel
        {
            using (reader)
            {
                // Rows after the first are ignored.
                if (!reader.Read()) return null;

                return reader.CreateModel<T>();
            }
        }

        private static T CreateModel<T>(this IDataRecord reader) where T : BaseModel
        {
            // T needs a parameterless constructor, and properties without a ColumnAttribute keep
            // their default values.
            var model = Activator.CreateInstance<T>();
            var attributesDictionary = ModelExtensions.GetAttributesDictionary(typeof(T));

            foreach (var attribute in attributesDictionary)
            {
                var value = reader[attribute.Value.Name];                
                attribute.Key.SetValue(model, value.ToValidNetValue());
            }

            return model;
        }
    }
}
