/*
 * Describes a telephone area within a country as an immutable Area built from a mutable AreaInfo
 * bag. The constructor copies every field across, and ToAreaInfo goes back the other way.
 * AreaInfo.Unknown supplies the placeholder values shared by UnknownArea and FromCountry, and
 * FromCountry swaps in only the country. Difference compares two areas by their countries and
 * returns an AreaSpan.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Localization
{
    /// <summary>
    /// Defines phone number areas within countries.
    /// </summary>
    public class Area
    {
        /// <summary>
        /// Created once when the type is first used, so every caller shares this one instance.
        /// </summary>
        public static Area UnknownArea { get; } = new Area(AreaInfo.Unknown());
        public class AreaInfo
        {
            public static AreaInfo Unknown()
            {
                return new AreaInfo
                {
                    Id = 0,
                    Code = "",
                    Name = "Unknown",
                    Digits = 0,
                    DialingRule = "",
                    OverlayCode = "",
                    Mobile = false,
                    NonGeographic = true,
                    Country = Country.UnknownCountry()
                };
            }


            public int Id { get; set; }
            public string Code { get; set; }
            public string Name { get; set; }
            public int Digits { get; set; }
            public string DialingRule { get; set; }
            public string OverlayCode { get; set; }
            public bool Mobile { get; set; }
            public bool NonGeographic { get; set; }
            public GeoPoint Center { get; set; } = GeoPoint.Empty;
            public TimeZone TimeZone { get; set; }
            public Country Country { get; set; }
            public string LocalName { get; set; }
        }

        public int Id { get; }
        public string Code { get; }
        public string Name { get; }
        public string LocalName { get; }
        public int Digits { get; }
        public string DialingRule { get; }
        public string OverlayCode { get; }
        public bool Mobile { get; }
        public bool NonGeographic { get; }
        public GeoPoint Center { get;  }
        public TimeZone TimeZone { get; }
        public Country Country { get; }

        [VerboseDescription]
        public override string ToString()
        {
            return $"{Id} ({Name}, {Code})";
        }

        /// <summary>
        /// The info must not be null; reassigning its properties afterwards does not change this
        /// area, because the values are copied here.
        /// </summary>
        public Area(AreaInfo info)
        {
            Id = info.Id;
            Code = info.Code;
            Name = info.Name;
            LocalName = info.LocalName;
            Digits = info.Digits;
            DialingRule = info.DialingRule;
            OverlayCode = info.OverlayCode;
            Mobile = info.Mobile;
            NonGeographic = info.NonGeographic;
            Center = info.Center;
            TimeZone = info.TimeZone;
            Country = info.Country;
        }

        public AreaInfo ToAreaInfo()
        {
            var info = new AreaInfo();
            // The result depends on what MergeWith writes into an empty AreaInfo from this area.
            info.MergeWith(this, true);
            return info;
        }

        public AreaSpan Difference(Area area2)
        {
            var result = new AreaSpan();
            // A null argument yields an AreaSpan with both flags false and zero distance.
            if (area2 == null)
                return result;
            result.DistanceKM = 0;
            // Both areas need a non-null Country here, and countries match by Id, so two separate
            // instances of one country still count as the same.
            result.SameLanguage = Country.LanguageCode == area2.Country.LanguageCode;
            result.SameCountry = Country.Id == area2.Country.Id;

            return result;
        }

        public static Area FromCountry(Country c)
        {
            // For example, FromCountry(c) gives Id 0, Name "Unknown", NonGeographic true and
            // Country c.
            var info = AreaInfo.Unknown();
            info.Country = c;
            return new Area(info);
        }
    }
}
