/*
 * Row shape for time zone records, with every column, the GMT offset included, held as text.
 */
namespace IXRIRIX.Localization.DataAccess.Entities
{
    class TimezoneRow
    {
        public string ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string GMTOffset { get; set; }
    }
}
