/*
 * Carries the login fields for an authentication call as a Json.NET object, omitting null
 * properties when serialized.
 */
using Newtonsoft.Json;

namespace CrmAddin.MaximizerCrm {
	[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
	internal class AuthenticateRequest {
		public string Database { get; set; }
		public string UID { get; set; }
		public string Password { get; set; }
		public string VendorId { get; set; }
		public string AppKey { get; set; }
	}
}
