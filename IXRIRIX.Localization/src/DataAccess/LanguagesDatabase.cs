/*
 * Reads translation tables from a read-only SQLite database, pairing the en column with one
 * language column for every row of a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using IXRIRIX.Localization.DataAccess.Entities;

namespace IXRIRIX.Localization.DataAccess
{
    class LanguagesDatabase : SqliteDatabase
    {
        public LanguagesDatabase(string databasePath)
            :base(databasePath)
        {
        }

        /// <summary>
        /// Lists the columns each table may be read through. SelectAsDictionaryRowFrom accepts a
        /// table and a language only when both are listed here.
        /// </summary>
        private static readonly Dictionary<string, string[]> ColumnsByTable = new Dictionary<string, string[]>
        {
            { 
                "Languages", new []{ "TableName", "CountryCode", "EnglishName", "NativeName", "RTL" } 
            },
            {
                "Location", "en|ar|br|bg|cn|zs|zt|hr|cs|da|nl|uk|us|fi|fr|de|el|he|hu|it|ja|ko|lt|no|pl|pt|ro|ru|si|sk|sr|es|sv|tr|ur|cy|xd|xr|xh".Split('|')
            },
            {
                "Dictionary", "en|nl|uk|us|fr|de|it|pt|ru|es|sl|sk|xd|xr|xh|v3|v4|pl|sr|hr|cz|ro".Split('|')
            },
        };

        public DictionaryRow[] SelectAsDictionaryRowFrom(string table, string lang)
        {
            string[] langs;
            // table and lang are spliced into the SQL text, so any value not listed in
            // ColumnsByTable is rejected with InvalidOperationException before the query is built.
            if (ColumnsByTable.TryGetValue(table, out langs) == false || langs.Contains(lang) == false)
                throw new InvalidOperationException(table);

            string query =
                "select en as Id, " +
                lang + " as Translation" +
                " from "+table;

            return Connection.Query<DictionaryRow>(query).ToArray();
        }
    }
}
