/*
 * Holds one row of the special–country join and converts it into a non-geographic Area tied to its
 * country, with the special code itself left out of the area.
 */
using System;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Localization.DataAccess.Entities
{
    class SpecialCountryJoin
    {
        public int CId { get; set; }
        public string CCode { get; set; }
        public string CName { get; set; }
        public string CLocalName { get; set; }
        public long CRemainderMin { get; set; }
        public long CRemainderMax { get; set; }
        public long CTimeZoneId { get; set; }
        public long CTimeZoneId2 { get; set; }
        public string CFormat { get; set; }
        public string CIntAccess { get; set; }
        public string CStdAccess { get; set; }
        public string CLanguageCode { get; set; }
        
        public string SCode { get; set; }
        public int SId { get; set; }
        public string SName { get; set; }
        public string LName { get; set; }
        public string SFormat { get; set; }

        /// <summary>
        /// The country takes the special's own SFormat, upper-cased and defaulting to "N", instead
        /// of CFormat.
        /// </summary>
        public Area ToArea()
        {
            var country = new Country(new Country.CountryInfo
                {
                    Id = CId,
                    PhoneCode = CCode,
                    NumberFormat = (SFormat??"N").ToUpper(),
                    Name = (CName ?? "").Trim(),
                    LocalName = (CLocalName ?? "").Trim(),
                    RemainderMin = (int)CRemainderMin,
                    RemainderMax = (int)CRemainderMax,
                    TimezoneId = Convert.ToString(CTimeZoneId),
                    TimezoneId2 = Convert.ToString(CTimeZoneId2),
                    StdAccess = CStdAccess ?? "",
                    IntAccess = CIntAccess ?? "",
                });


            // The area id is the negated SId, so special 7 becomes area -7. Code is empty and
            // NonGeographic is true, while LocalName and Name are passed on as read, null
            // included.
            return new Area(new Area.AreaInfo
                {
                    Id = - SId,
                    Code = "",
                    LocalName = LName,
                    Name = SName,
                    Digits = 0,
                    DialingRule = "",
                    OverlayCode = "",
                    NonGeographic = true,
                    Country = country
                });
        }
    }
}
