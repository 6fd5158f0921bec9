/*
 * Shapes for HubSpot error bodies: a general error carrying raw error objects, and the body of a
 * 429 rate-limit response.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	public class ErrorResponse
	{
		public string? Status { get; set; }
		public string? Message { get; set; }
		public string? CorrelationId { get; set; }
		public JObject[]? Errors { get; set; }
		public string? Category { get; set; }
		/// <summary>
		/// Flattens every string under context.requiredScopes in each error object into one array.
		/// Two errors listing [a] and [b, c] give [a, b, c], and null Errors gives an empty array.
		/// </summary>
		public string[] RequiredScopes => Errors?.SelectMany(j => j.SelectTokens("context.requiredScopes[*]")?.Select(t => (string)t)).ToArray()
			?? Array.Empty<string>();
	}

	// https://developers.hubspot.com/docs/api/usage-details#429-response
	[JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
	public class TooManyRequestsResponse
	{
		/// <summary>
		/// Snake_case names map ErrorType to error_type and PolicyName to policy_name.
		/// </summary>
		public string? Status { get; set; }
		public string? Message { get; set; }
		public string? ErrorType { get; set; }
		public string? CorrelationId { get; set; }
		public string? PolicyName { get; set; }
		public string? RequestId { get; set; }
	}
}
