/*
 * Holds one row of the area–country join from AreasDatabase and turns it into the domain Area with
 * its Country. Country columns carry the C prefix and area columns the A prefix, matching the SQL
 * aliases. When a query returns only country columns, AId stays null and ToArea falls back to a
 * country-level area.
 */
using System;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Localization.DataAccess.Entities
{
    class AreaCountryJoin
    {
        public long CId { get; set; }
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
        
        public string ACode { get; set; }
        public long? AId { get; set; }
        public string AName { get; set; }
        public long? ADigits { get; set; }
        public string ADialingRule { get; set; }
        public string AOverlayCode { get; set; }
        public bool AMobile { get; set; }
        public bool ANonGeographic { get; set; }
        public double ALatitude { get; set; }
        public double ALongitude { get; set; }
        public string ALocalName { get; set; }

        /// <summary>
        /// Builds the Country first, replacing null text with "" and upper-casing the format. The
        /// long remainder values are narrowed with (int) casts and the time zone numbers are turned
        /// into strings; Convert.ToInt32 on CId throws OverflowException outside the int range.
        /// </summary>
        public Area ToArea()
        {
            var country = new Country(new Country.CountryInfo
            {
                Id = Convert.ToInt32(CId),
                PhoneCode = CCode,
                NumberFormat = (CFormat??"").ToUpper(),
                Name = (CName ?? "").Trim(),
                LocalName = (CLocalName ?? "").Trim(),
                RemainderMin = (int)CRemainderMin,
                RemainderMax = (int)CRemainderMax,
                TimezoneId = Convert.ToString(CTimeZoneId),
                TimezoneId2 = Convert.ToString(CTimeZoneId2),
                StdAccess = CStdAccess ?? "",
                IntAccess = CIntAccess ?? "",
            });

            if (AId == null)
                return Area.FromCountry(country);

            // The area code is stored with the country code in front, so the country prefix is cut
            // off: ACode "4420" with CCode "44" gives Code "20". This needs both codes non-null
            // and ACode at least as long as CCode, otherwise Substring throws.
            return new Area(new Area.AreaInfo
            {
                Id = Convert.ToInt32(AId),
                Code = ACode.Substring(CCode.Length),
                Name = (AName??"").Trim(),
                Digits = (int)(ADigits??0),
                DialingRule = ADialingRule ?? "",
                OverlayCode = AOverlayCode ?? "",
                LocalName = ALocalName ?? "",
                Mobile = AMobile,
                NonGeographic = ANonGeographic,
                Center = new GeoPoint(ALatitude, ALongitude),
                Country = country
            });
        }

        /// <summary>
        /// Yields 0 when digits is null or not an integer, since TryParse leaves result at 0 on
        /// failure.
        /// </summary>
        private int StringToInt(string digits)
        {
            int result = 0;
            int.TryParse(digits, out result);
            return result;
        }
    }
}
