using System;
using System.Linq;

namespace IXRIRIX.Common.Localization
{
    // A number resolved against its area. Tel holds the international digits without "+" (as BaseAreaProvider.PrepareNumber
    // gives them) or, for numbers that are no public number, the text as typed; FormattingArea is where it is dialled from.
    public class PhoneNumber
    {
        public enum CompareType
        {
            SearchDigits,
            Loose
        }

        public PhoneNumber(string tel, Area area, Area formattingArea)
        {
            Tel = tel ?? "";
            Area = area ?? Area.UnknownArea;
            FormattingArea = formattingArea;
            var country = Area.Country;
            IsSpecial = Area.Id < 0;
            IsValid = IsSpecial || Area.Id != 0 && country != null && Tel.Length > country.PhoneCode.Length &&
                      Tel.All(char.IsDigit) && Tel.StartsWith(country.PhoneCode);
            National = IsValid && !IsSpecial ? Tel.Substring(country.PhoneCode.Length) : null;
        }

        public string Tel { get; }
        public Area Area { get; }
        public Area FormattingArea { get; }
        public bool IsValid { get; }
        private bool IsSpecial { get; }
        private string National { get; }
        private Country Country => Area.Country;

        public string AreaName => Area.Id == 0 ? null : Area.Name;
        public string CountryCode => Country?.PhoneCode;

        // The national significant number (area code and subscriber number).
        public string RawNumber => National ?? Tel;

        // The subscriber number without the area code.
        public string Remainder
        {
            get
            {
                if (National == null) return IsSpecial ? Tel : null;
                var code = Area.Code ?? "";
                return code.Length > 0 && National.StartsWith(code) ? National.Substring(code.Length) : National;
            }
        }

        // True when the number is dialled abroad from the formatting area (or the formatting area is unknown).
        public bool International
        {
            get
            {
                if (National == null) return false;
                var fc = FormattingArea?.Country;
                return fc == null || fc.Id == 0 || fc.Id != Country.Id;
            }
        }

        public string E164 => National != null ? "+" + Tel : Tel;

        public string DialString
        {
            get
            {
                if (National == null) return Tel;
                if (!International) return Country.StdAccess + National;
                var access = FormattingArea?.Country?.IntAccess;
                return string.IsNullOrEmpty(access) || FormattingArea.Country.Id == 0 ? "+" + Tel : access + Tel;
            }
        }

        public string DisplayTel
        {
            get
            {
                if (National == null) return Tel;
                var code = Area.Code ?? "";
                var rem = Remainder;
                if (International)
                    return code.Length > 0 ? $"+{Country.PhoneCode} {code} {rem}" : $"+{Country.PhoneCode} {rem}";
                return code.Length > 0 ? $"{Country.StdAccess}{code} {rem}" : Country.StdAccess + rem;
            }
        }

        // Digits that compare equal however the number was written: the national number, else the digits typed.
        public string SearchDigits => National ?? new string(Tel.Where(char.IsDigit).ToArray());

        // Where the number is from, e.g. "London, United Kingdom"; null when unknown.
        public string DisplayName
        {
            get
            {
                if (Area.Id == 0 && (Country == null || Country.Id == 0)) return null;
                if (Area.Id == 0 || string.IsNullOrEmpty(Area.Name) || Area.Name == Country?.Name) return Country?.Name;
                return Country == null || Country.Id == 0 ? Area.Name : $"{Area.Name}, {Country.Name}";
            }
        }

        public bool Equals(PhoneNumber other, CompareType compareType)
        {
            if (other == null) return false;
            var a = SearchDigits;
            var b = other.SearchDigits;
            if (a == b) return a.Length > 0;
            if (compareType != CompareType.Loose) return false;
            // Loose: one number ends with the other, e.g. a stored number without its area code.
            return Math.Min(a.Length, b.Length) >= 6 && (a.EndsWith(b) || b.EndsWith(a));
        }

        public override string ToString() => DisplayTel;
    }
}
