/*
 * Posts a GraphQL query and its variables as JSON to the HttpClient's base address and returns the
 * response data, throwing GraphQLException when the response lists any errors.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Common.GraphQL
{
	public class BaseGraphQLClient
	{
		protected readonly HttpClient _http;

		public BaseGraphQLClient(HttpClient http)
		{
			this._http = http;
		}

		public virtual async Task<JObject> ExecuteQueryAsync(string query, object variables)
		{
			var response = await _http.PostJsonForResultAs<GraphQLResponse>(
				"", /* Kinda odd, but HttpClient doesn't take an null for request URI. */
				new { query, variables }).ConfigureAwait(false);


			// A missing or empty errors array counts as success, and Data is returned even when it
			// is null.
			if ((response.Errors != null) && (response.Errors.Length > 0))
			{
				throw new GraphQLException(response.Errors);
			}

			return response.Data;
		}
	}
}
