/*
 * Extends the shared GraphQL response with Monday's status and error fields. The snake-case naming
 * strategy maps JSON keys such as status_code and error_message onto these properties.
 */
using CrmAddin.Common.GraphQL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Monday.Api.Types
{
	[JsonObject(NamingStrategyType = typeof (SnakeCaseNamingStrategy))]
	public class MondayGraphQLResponse : GraphQLResponse
	{
		/// <summary>See https://developer.monday.com/api-reference/docs/response-speed#status-codes</summary>
		public int StatusCode { get; set; }

		public string ErrorMessage { get; set; }

		/// <summary>See https://developer.monday.com/api-reference/docs/response-complexity#error-codes</summary>
		public string ErrorCode { get; set; }

		/// <summary>
		/// Left as an untyped JObject, so its keys are read by name.
		/// </summary>
		public JObject ErrorData { get; set; }
	}
}
