using System;

namespace IXRIRIX.Common.Localization
{
    // A country's dialling plan: PhoneCode (country calling code), IntAccess ("00"), StdAccess (trunk prefix "0").
    public class Country
    {
        public class CountryInfo
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string LocalName { get; set; }
            public string PhoneCode { get; set; }
            public int RemainderMin { get; set; }
            public int RemainderMax { get; set; }
            public string LanguageCode { get; set; }
            public string IntAccess { get; set; }
            public string StdAccess { get; set; }
            public string NumberFormat { get; set; }
            public string TwoLetterCode { get; set; }
            public string TimezoneId { get; set; }
            public string TimezoneId2 { get; set; }
        }

        public Country(CountryInfo info)
        {
            Id = info.Id;
            Name = info.Name;
            LocalName = info.LocalName;
            PhoneCode = info.PhoneCode ?? "";
            RemainderMin = info.RemainderMin;
            RemainderMax = info.RemainderMax;
            LanguageCode = info.LanguageCode;
            IntAccess = info.IntAccess ?? "";
            StdAccess = info.StdAccess ?? "";
            NumberFormat = info.NumberFormat;
            TwoLetterCode = info.TwoLetterCode;
            TimezoneId = info.TimezoneId;
            TimezoneId2 = info.TimezoneId2;
        }

        public static Country UnknownCountry() => new Country(new CountryInfo { Id = 0, Name = "Unknown", PhoneCode = "" });

        public int Id { get; }
        public string Name { get; }
        public string LocalName { get; }
        public string PhoneCode { get; }
        public int RemainderMin { get; }
        public int RemainderMax { get; }
        public string LanguageCode { get; }
        public string IntAccess { get; }
        public string StdAccess { get; }
        public string NumberFormat { get; }
        public string TwoLetterCode { get; }
        public string TimezoneId { get; }
        public string TimezoneId2 { get; }

        public override string ToString() => $"{Id} ({Name}, +{PhoneCode})";
    }
}
