/*
 * Runs read-only lookups against the area database through the shared SQLite connection of
 * SqliteDatabase. Phone-prefix lookups bind every candidate prefix of a number as a parameter and
 * let SQLite pick the longest matching Area or Special code, while country lookups select only the
 * country columns. Rows map into AreaCountryJoin or SpecialCountryJoin by column alias, so the
 * aliases must keep matching those property names. Callers turn the rows into domain objects with
 * ToArea.
 */
using System.Linq;
using SQLite;
using IXRIRIX.Localization.DataAccess.Entities;

namespace IXRIRIX.Localization.DataAccess
{
    class AreasDatabase : SqliteDatabase
    {
        public AreasDatabase(string databasePath)
            :base(databasePath)
        {
        }

        /// <summary>
        /// Builds one '?' placeholder per code, so {"4","44","442"} gives "IN (?, ?, ?)" with the
        /// codes bound in the same order. ORDER BY LENGTH(a.Code) desc LIMIT 1 keeps only the
        /// longest matching area code: if both "44" and "442" exist, the "442" row wins. The LEFT
        /// OUTER JOIN still returns an area whose country row is missing, with the C columns null.
        /// </summary>
        public AreaCountryJoin JoinAreaAndCountryWhereCodeIn(string[] codes)
        {
            var str = string.Join(", ", codes.Select(s=>"?"));
            string queryTempl = "SELECT " +
                                      "c.Id AS CId, " +
                                      "c.Code AS CCode, c.Name as CName, c.Format as CFormat, c.LocalName as CLocalName, " +
                                      "c.RemainderMin as CRemainderMin, c.RemainderMax as CRemainderMax, " +
                                      "c.TimeZoneId as CTimeZoneId, c.TimeZoneId2 as CTimeZoneId2, c.LanguageCode as CLanguageCode, " +
                                      "c.StdAccess as CStdAccess, c.InternationalAccess as CIntAccess, " +
                                      "a.ID as AId, a.Code as ACode, a.Name as AName, a.Digits AS ADigits, a.DialingRule AS ADialingRule, " +
                                      "a.OverlayCode as AOverlayCode, a.Mobile as AMobile, a.NonGeographic as ANonGeographic, " +
                                      "a.Latitude as ALatitude, a.Longitude as ALongitude, a.LocalName as ALocalName " +
                                      "FROM Area AS a LEFT OUTER JOIN Country AS c ON a.CountryId = c.ID " +
                                      "WHERE a.Code IN ("+str+") " +
                                      "ORDER BY LENGTH(a.Code) desc LIMIT 1";
            var rows = Connection.Query<AreaCountryJoin>(queryTempl, codes);
            // Returns null when no code matched.
            return rows?.FirstOrDefault();
        }

        /// <summary>
        /// Uses the same longest-match scheme as JoinAreaAndCountryWhereCodeIn, but over Special
        /// codes. The special's LocalName is aliased LName to match SpecialCountryJoin, and its own
        /// Format comes back as SFormat next to the country's CFormat.
        /// </summary>
        public SpecialCountryJoin JoinSpecialAndCountryWhereCodeIn(string[] codes)
        {
            var str = string.Join(", ", codes.Select(s => "?"));
            string queryTempl = "SELECT " +
                                      "c.Id AS CId, " +
                                      "c.Code AS CCode, c.Name as CName, c.Format as CFormat, c.LocalName as CLocalName, " +
                                      "c.RemainderMin as CRemainderMin, c.RemainderMax as CRemainderMax, " +
                                      "c.TimeZoneId as CTimeZoneId, c.TimeZoneId2 as CTimeZoneId2, c.LanguageCode as CLanguageCode, " +
                                      "c.StdAccess as CStdAccess, c.InternationalAccess as CIntAccess, " +
                                      "s.ID as SId, s.Code as SCode, s.Name as SName, s.LocalName as LName, s.Format as SFormat "+
                                      "FROM Special AS s LEFT OUTER JOIN Country AS c ON s.CountryId = c.ID " +
                                      "WHERE s.Code IN (" + str + ") " +
                                      "ORDER BY LENGTH(s.Code) desc LIMIT 1";
            var rows = Connection.Query<SpecialCountryJoin>(queryTempl, codes);
            return rows?.FirstOrDefault();
        }

        /// <summary>
        /// Matches the codes against Country.Code and selects only country columns. The
        /// AreaCountryJoin it returns therefore has AId null, and its ToArea builds a country-level
        /// area. Returns null when no country code is in the list.
        /// </summary>
        public AreaCountryJoin FindCountryWhereCodeIn(string[] codes)
        {
            var str = string.Join(", ", codes.Select(s => "?"));
            string queryTempl = "SELECT " +
                          "c.Id AS CId, " +
                          "c.Code AS CCode, c.Name as CName, c.Format as CFormat, c.LocalName as CLocalName, " +
                          "c.RemainderMin as CRemainderMin, c.RemainderMax as CRemainderMax, " +
                          "c.TimeZoneId as CTimeZoneId, c.TimeZoneId2 as CTimeZoneId2, c.LanguageCode as CLanguageCode, " +
                          "c.StdAccess as CStdAccess, c.InternationalAccess as CIntAccess "+
                          "FROM Country AS c where Code IN ("+str+") LIMIT 1";

            var rows = Connection.Query<AreaCountryJoin>(queryTempl, codes);
            return rows.FirstOrDefault();
        }

        /// <summary>
        /// Looks up one country by its ID with the same country-only columns, so ToArea again
        /// yields a country-level area. Returns null when no row has that ID.
        /// </summary>
        public AreaCountryJoin FindCountryById(int id)
        {
            const string queryTempl = "SELECT " +
                          "c.Id AS CId, " +
                          "c.Code AS CCode, c.Name as CName, c.Format as CFormat, c.LocalName as CLocalName, " +
                          "c.RemainderMin as CRemainderMin, c.RemainderMax as CRemainderMax, " +
                          "c.TimeZoneId as CTimeZoneId, c.TimeZoneId2 as CTimeZoneId2, c.LanguageCode as CLanguageCode, " +
                          "c.StdAccess as CStdAccess, c.InternationalAccess as CIntAccess " +
                          "FROM Country AS c WHERE c.ID = ? LIMIT 1";

            var rows = Connection.Query<AreaCountryJoin>(queryTempl, id);
            return rows.FirstOrDefault();
        }

        /// <summary>
        /// Selects one area and its country by area ID. ALocalName is not in the column list, so it
        /// stays unset and ToArea turns it into an empty LocalName.
        /// </summary>
        public AreaCountryJoin FindAreaById(int id)
        {
            const string queryTempl = "SELECT " +
                                       "c.Id AS CId, " +
                                       "c.Code AS CCode, c.Name as CName, c.Format as CFormat, c.LocalName as CLocalName, " +
                                       "c.RemainderMin as CRemainderMin, c.RemainderMax as CRemainderMax, " +
                                       "c.TimeZoneId as CTimeZoneId, c.TimeZoneId2 as CTimeZoneId2, c.LanguageCode as CLanguageCode, " +
                                       "c.StdAccess as CStdAccess, c.InternationalAccess as CIntAccess, " +
                                       "a.ID as AId, a.Code as ACode, a.Name as AName, a.Digits AS ADigits, a.DialingRule AS ADialingRule, " +
                                       "a.OverlayCode as AOverlayCode, a.Mobile as AMobile, a.NonGeographic as ANonGeographic, " +
                                       "a.Latitude as ALatitude, a.Longitude as ALongitude " +
                                       "FROM Area AS a LEFT OUTER JOIN Country AS c ON a.CountryId = c.ID "+
                                       "WHERE a.ID = ? LIMIT 1";

            var rows = Connection.Query<AreaCountryJoin>(queryTempl, id);
            return rows.FirstOrDefault();
        }

        /// <summary>
        /// Reads the whole Country table. Bare column names bind straight to the same-named
        /// CountryRow properties, including Duplicate and CountryCode, which the join queries do
        /// not select.
        /// </summary>
        public CountryRow[] GetCountries()
        {
            const string queryTempl = "SELECT " +
                          "ID, " +
                          "Code, Name, Duplicate, LocalName, " +
                          "TimeZoneId, TimeZoneId2, InternationalAccess, StdAccess, " +
                          "Format, RemainderMin, RemainderMax, CountryCode, LanguageCode "+
                          "FROM Country";

            var rows = Connection.Query<CountryRow>(queryTempl);
            return rows.ToArray();
        }
    }
}
