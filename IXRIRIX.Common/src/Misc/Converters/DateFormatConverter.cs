using Newtonsoft.Json.Converters;

namespace IXRIRIX.Common.Misc.Converters
{
    // Reads and writes dates in one fixed format, e.g. [JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")].
    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter(string format)
        {
            DateTimeFormat = format;
        }
    }
}
