/*
 * Reads and writes dates as yyyy-MM-dd HH:mm:ss, also used in update filters.
 */
using Newtonsoft.Json.Converters;

namespace CrmAddin.Simplicate.Api
{
	public class SimplicateDateTimeConverter : IsoDateTimeConverter
	{
		public SimplicateDateTimeConverter()
		{
			DateTimeFormat = Format;
		}

		public const string Format = "yyyy-MM-dd HH:mm:ss";
	}
}
