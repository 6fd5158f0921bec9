/*
 * Opens one read-only SQLite connection per instance, and subclasses run every query through it.
 */
using SQLite;

namespace IXRIRIX.Localization.DataAccess
{
    abstract class SqliteDatabase
    {
        public SqliteDatabase(string databasePath)
        {
            Connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.ReadOnly, true);
        }

        public SQLiteConnection Connection { get; private set; }
    }
}
