/*
 * Maps rows of a DbDataReader onto new objects by matching column names to public property names.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace IXRIRIX.Localization.Extensions
{
    public static class SqlDataReaderExtensions
    {
        /// <summary>
        /// Runs lazily: each step of the enumeration calls rd.Read, so the reader must stay open
        /// until enumeration ends, and rows are consumed as they are read.
        /// </summary>
        public static IEnumerable<T> ReadAs<T>(this DbDataReader rd) where T : class, new()
        {
            while (rd.Read())
            {
                yield return ConvertToObject<T>(rd);
            }
        }

        private static T ConvertToObject<T>(DbDataReader rd) where T:class, new()
        {
            var type = new T();
            var props = type.GetType().GetProperties().ToDictionary(d => d.Name);
            for (var i = 0; i < rd.FieldCount; i++) 
            {
                // NULL columns and columns with no same-named property are skipped, leaving the
                // property at its default. SetValue throws if the value type doesn't fit the
                // property.
                if (rd.IsDBNull(i) == false)
                {
                    var name = rd.GetName(i);
                    PropertyInfo p;
                    if (props.TryGetValue(name, out p))
                    {
                        p.SetValue(type, rd.GetValue(i));
                    }
                }
            }

            return type;
        }
    }
}
