/*
 * Wraps one SQLite file that holds a single Records table of cached, encrypted address book
 * entries, and runs every read and write through one connection. Lookups match LIKE patterns
 * against the semicolon-delimited index columns that CacheEntity builds. Both BuildSelectQuery
 * overloads assemble the SELECT, including optional paging. SetOld and RemoveOld work as a pair: a
 * caller flags all rows, rewrites the current ones, then drops whatever still carries the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin.Persistence.DataAccess.Entities;
using System.IO;
using IXRIRIX.Common.Extensions;
using SQLite;

namespace IXRIRIX.Common.CrmAddin.Persistence.DataAccess
{
    public class CacheDatabase : IDisposable
    {

        public string DatabasePath { get; }

        public CacheDatabase(string databasePath)
        {
            DatabasePath = databasePath;
            // The parent folder must exist before SQLite can create the file. The Create flag
            // makes a new database when none is there, and CreateTable adds the Records table when
            // it is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(databasePath));
            Connection = new SQLiteConnection(databasePath,
                SQLiteOpenFlags.ReadWrite |
                SQLiteOpenFlags.Create, storeDateTimeAsTicks: true);

            Connection.CreateTable<CacheEntity>();
        }

        public SQLiteConnection Connection { get; private set; }

        public CacheEntity GetById(string id)
        {
            return Connection.Get<CacheEntity>(id);
        }

        public void RemoveOld()
        {
            // Deletes every row still flagged by SetOld, meaning every row that Update has not
            // since rewritten with IsOld false.
            Connection.Execute($"DELETE FROM Records WHERE IsOld = ?", true);
        }

        public void SetOld()
        {
            Connection.Execute($"UPDATE Records SET IsOld = ?", true);
        }

        public void Update(CacheEntity e)
        {
            // Insert-or-replace is keyed on the Id primary key, so a row is added or overwritten
            // as a whole, including its IsOld flag.
            Connection.InsertOrReplace(e);
        }

        public void Delete(string id)
        {
            Connection.Delete<CacheEntity>(id);
        }

        public int GetRecordCount()
        {
            return Connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Records");
        }

        public void Clear()
        {
            Connection.DeleteAll<CacheEntity>();
        }

        public List<CacheEntity> GetByLastTwoDigits(string lastTwoDigits, int offset = -1, int count = -1)
        {
            // Index values are stored as ;a;b;, so the pattern %56;% matches any stored number
            // ending in 56 that is followed by a separator.
            return Connection.Query<CacheEntity>(BuildSelectQuery("TelIndex", offset, count), $"%{lastTwoDigits};%");
        }


        public List<CacheEntity> GetByEmail(string email, int offset = -1, int count = -1)
        {
            return Connection.Query<CacheEntity>(BuildSelectQuery("EmailIndex", offset, count), $"%{email}%");
        }

        public List<CacheEntity> GetByEtc(string[] names, string[] places, string[] others, int offset = -1, int count = -1)
        {
            var namesWords = (names).ToEnumerableWithNullCheck().SelectMany(s => s.WordsOnly()).ToArray();
            var placesWords = (places).ToEnumerableWithNullCheck().SelectMany(s => s.WordsOnly()).ToArray();
            var othersWords = (others).ToEnumerableWithNullCheck().SelectMany(s => s.WordsOnly()).ToArray();

            // Words go into one flat parameter array in the order names, places, others, which
            // must match the column order given to BuildSelectQuery. Each word becomes %;word%, a
            // prefix match against one entry of its index column.
            var columnsDic = new List<string>();

            columnsDic.AddRange(namesWords);
            columnsDic.AddRange(placesWords);
            columnsDic.AddRange(othersWords);

            return Connection.Query<CacheEntity>(BuildSelectQuery(new[]
                {
                    new KeyValuePair<string, int>("NamesIndex", namesWords.Length),
                    new KeyValuePair<string, int>("PlacesIndex", placesWords.Length),
                    new KeyValuePair<string, int>("OthersIndex", othersWords.Length)
                }, offset, count),
                columnsDic.Select(s => $"%;{s}%").ToArray());
        }

        static string BuildSelectQuery(string one, int offset = -1, int count = -1)
        {
            return BuildSelectQuery(new[]
                {
                    new KeyValuePair<string, int>(one, 1)
                },
                offset, count);
        }

        /// <summary>
        /// Every pattern of one column must match, since they are joined with AND inside the group,
        /// and the groups are ANDed as well. A column with zero patterns drops out, and with none
        /// at all there is no WHERE and every row returns. For example, counts Names 2, Places 1,
        /// Others 0 give WHERE (NamesIndex LIKE ? AND NamesIndex LIKE ?) AND (PlacesIndex LIKE ?).
        /// </summary>
        static string BuildSelectQuery(IEnumerable<KeyValuePair<string, int>> where, int offset = -1, int count = -1)
        {
            var groups = new List<string>();

            foreach (var whereColumn in where)
            {
                var or = new System.Text.StringBuilder();
                var or_sep = "";
                for (var i = 0; i < whereColumn.Value; i++)
                {
                    or.Append(or_sep);
                    or.AppendFormat("{0} LIKE ?", whereColumn.Key);

                    or_sep = " AND ";
                }

                if (or.Length > 0)
                {
                    groups.Add(or.ToString());
                }
            }

            var whereStr = string.Join(" AND ", groups.Select(s => "(" + s + ")"));

            if (!string.IsNullOrEmpty(whereStr))
            {
                whereStr = "WHERE " + whereStr;
            }

            var offsetStr = "";
            if (offset > 0)
            {
                offsetStr = $"OFFSET {offset}";
            }

            // SQLite accepts OFFSET only after a LIMIT, so an offset on its own gets LIMIT -1,
            // which means no limit. Offset 10 with count -1 gives LIMIT -1 OFFSET 10, while zero
            // or negative values for both add no paging.
            var countStr = offset > 0 ? "LIMIT -1" : "";
            if (count > 0)
            {
                countStr = $"LIMIT {count}";
            }

            return $"SELECT * FROM Records {whereStr} {countStr} {offsetStr}";
        }

        public void Dispose()
        {
            //this is intendent to be called when we want to forcefully close database file
            Connection?.Dispose();
        }
    }
}
