/*
 * Receives each row of AreasDatabase.GetCountries by matching property names to the selected
 * column names. SqliteAreaProvider.GetCountries copies it into Country, converting the text ID
 * with Convert.ToInt32 and the time zone numbers to strings.
 */
namespace IXRIRIX.Localization.DataAccess.Entities
{
    public class CountryRow
    {
        public string ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Duplicate { get; set; }
        public string LocalName { get; set; }
        public int TimeZoneId { get; set; }
        public int TimeZoneId2 { get; set; }
        public string InternationalAccess { get; set; }
        public string StdAccess { get; set; }
        public string Format { get; set; }
        public int RemainderMin { get; set; }
        public int RemainderMax { get; set; }
        public string CountryCode { get; set; }
        public string LanguageCode { get; set; }
    }
}
