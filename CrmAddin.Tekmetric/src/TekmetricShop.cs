/*
 * Shop record deserialized from the shop list and own-shop calls in TekmetricClient; Address stays
 * raw JSON.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Tekmetric
{
	public class TekmetricShop
	{
		public long Id { get; set; }

		public string Environment { get; set; }

		public string Name { get; set; }

		public string Nickname { get; set; }

		public string Phone { get; set; }

		public string Email { get; set; }

		public string Website { get; set; }

		public string TimeZoneId { get; set; }

		public JObject Address { get; set; }
	}
}
