using System;
using System.Linq;

namespace IXRIRIX.Common.Localization
{
    // Resolves typed numbers to areas; implementations (e.g. SqliteAreaProvider) look areas up by the digits PrepareNumber gives.
    public abstract class BaseAreaProvider
    {
        private static readonly char[] FormattingChars = { ' ', '-', '.', '(', ')', '/', '\u00A0', '\t' };

        public abstract PhoneNumber CreateNumber(string tel, Area formattingArea = null);
        public abstract Area FindAreaById(int id);
        public abstract Country[] GetCountries();
        public abstract Country FindCountryById(int id);

        // The country-wide area of the country.
        public virtual Area FindAreaByCountryId(int id)
        {
            var country = FindCountryById(id);
            return country == null ? null : Area.FromCountry(country);
        }

        // By calling code ("+44", "44") or two-letter code ("GB").
        public virtual Country CreateCountry(string code)
        {
            var c = (code ?? "").Trim().TrimStart('+');
            return GetCountries().FirstOrDefault(f => f.PhoneCode == c) ??
                   GetCountries().FirstOrDefault(f => string.Equals(f.TwoLetterCode, c, StringComparison.OrdinalIgnoreCase));
        }

        // The area a number belongs to, e.g. the user's own number gives the user's area.
        public virtual Area CreateArea(string tel) => CreateNumber(tel, null)?.Area;

        // Turns a number as typed into international digits without "+" (e.g. "020 7123 4567" in a UK area gives
        // "442071234567"). valid is false for anything that is no public number (extensions, codes, SIP URIs).
        protected string PrepareNumber(string tel, Area formattingArea, out bool valid)
        {
            valid = false;
            var s = new string((tel ?? "").Trim().Where(c => Array.IndexOf(FormattingChars, c) < 0).ToArray());
            if (s.Length == 0) return s;
            if (s[0] == '+')
            {
                var digits = s.Substring(1);
                valid = digits.Length > 0 && digits.All(char.IsDigit);
                // A trunk prefix written after the country code ("+46 (0)8...") is not dialled.
                var trunk = GetCountries().FirstOrDefault(f => f.StdAccess.Length > 0 && digits.StartsWith(f.PhoneCode + f.StdAccess));
                return trunk == null ? digits : digits.Remove(trunk.PhoneCode.Length, trunk.StdAccess.Length);
            }
            if (!s.All(char.IsDigit)) return s;

            var country = formattingArea?.Country;
            if (country == null || country.Id == 0)
            {
                valid = s.Length > 6;
                return s.StartsWith("00") ? s.Substring(2) : s;
            }
            if (country.IntAccess.Length > 0 && s.StartsWith(country.IntAccess))
            {
                valid = s.Length > country.IntAccess.Length;
                return s.Substring(country.IntAccess.Length);
            }
            if (country.StdAccess.Length > 0 && s.StartsWith(country.StdAccess))
            {
                valid = s.Length > country.StdAccess.Length;
                return country.PhoneCode + s.Substring(country.StdAccess.Length);
            }
            // No trunk prefix: a local subscriber number gets the area code, a longer one holds it already, a shorter
            // one is an extension.
            var max = country.RemainderMax > 0 ? country.RemainderMax : 15;
            if (s.Length < Math.Max(country.RemainderMin, 5)) return s;
            valid = true;
            if (s.Length > max - (formattingArea.Code?.Length ?? 0))
                return country.PhoneCode + s;
            return country.PhoneCode + (formattingArea.Code ?? "") + s;
        }
    }
}
