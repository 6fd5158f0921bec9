/*
 * Resolves phone numbers to areas and countries from the SQLite area database through
 * AreasDatabase. CreateNumber prepares the number and then hands it to FindAreaByTel. That method
 * tries a special code, then the longest area prefix, then a country, stripping the country's
 * StdAccess digits before a second area lookup, and it may rewrite the number along the way.
 * Lookups by id reuse the same join rows and their ToArea.
 */
using System;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Localization.DataAccess;
using IXRIRIX.Localization.DataAccess.Entities;

namespace IXRIRIX.Localization
{
    public sealed class SqliteAreaProvider : BaseAreaProvider
    {
        public SqliteAreaProvider(string connectionString)
        {
            AreasDatabase = new AreasDatabase(connectionString);
        }

        internal AreasDatabase AreasDatabase { get; private set; }

        public override PhoneNumber CreateNumber(string tel, Area formattingArea = null)
        {
            var number = PrepareNumber(tel, formattingArea, out var valid);

            Area area = null;
            area = FindAreaByTel(ref number, valid);
            // With no area, or an area with Id 0, the number is rebuilt from the original tel via
            // StripPrefix("+"), dropping any change that PrepareNumber or FindAreaByTel made.
            if (((object)area == null) || (area.Id == 0))
                number = tel.StripPrefix("+", StringComparison.OrdinalIgnoreCase);

            return new PhoneNumber(number, area ?? Area.UnknownArea, formattingArea);
        }

        public override Country[] GetCountries()
        {
            return AreasDatabase.GetCountries().Select(s => new Country(new Country.CountryInfo
            {
                Name = s.Name,
                LocalName = s.LocalName,
                PhoneCode = s.Code,
                Id = Convert.ToInt32(s.ID),
                RemainderMax = s.RemainderMax,
                RemainderMin = s.RemainderMin,
                LanguageCode = s.LanguageCode,
                IntAccess = s.InternationalAccess,
                StdAccess = s.StdAccess,
                NumberFormat = s.Format,
                TwoLetterCode = s.CountryCode,
                TimezoneId = s.TimeZoneId.ToString(),
                TimezoneId2 = s.TimeZoneId2.ToString()
            })).ToArray();
        }

        public override Area FindAreaById(int id)
        {
            return AreasDatabase.FindAreaById(id)?.ToArea();
        }

        public override Country FindCountryById(int id)
        {
            return AreasDatabase.FindCountryById(id)?.ToArea().Country;
        }

        private Area FindAreaByTel(ref string tel, bool valid)
        {
            var aca = AreasDatabase.JoinSpecialAndCountryWhereCodeIn(new[] {tel});
            if (aca != null)
                return aca.ToArea();

            var variants = GetVariationToCheck(tel);
            if (valid)
            {
                var area = AreasDatabase.JoinAreaAndCountryWhereCodeIn(variants);
                if (area != null)
                    return area.ToArea();
            }

            // The country code is sought only among prefixes of the first five characters:
            // "4420712345" checks "4", "44", "442", "4420" and "44207".
            var country = AreasDatabase.FindCountryWhereCodeIn(GetVariationToCheck(tel.Substring(0, Math.Min(tel.Length, 5))));
            if (country == null)
                return null;

            if ((country.CStdAccess ?? "").Length == 0)
                return country.ToArea();

            // Example: with CCode "44", CStdAccess "0" and tel "44020...", the digit after the
            // country code is "0", so it is removed. That gives "4420..." for a second area
            // lookup, which runs whether or not the number was valid, and the caller sees the
            // shortened tel through ref.
            if (country.CStdAccess != tel.SafeSubstring(country.CCode.Length, country.CStdAccess.Length))
                return country.ToArea();

            tel = tel.Remove(country.CCode.Length, (country.CStdAccess ?? "").Length);
            variants = GetVariationToCheck(tel);

            var areaCountry = AreasDatabase.JoinAreaAndCountryWhereCodeIn(variants);
            if (areaCountry != null)
                return areaCountry?.ToArea();

            return country.ToArea();
        }

        /// <summary>
        /// Returns every prefix from length 1 up: "442" gives {"4", "44", "442"}, and an empty
        /// string gives an empty array.
        /// </summary>
        private static string[] GetVariationToCheck(string str)
        {
            return Enumerable.Range(1, str.Length).Select(s => str.Substring(0, s)).ToArray();
        }
    }
}
