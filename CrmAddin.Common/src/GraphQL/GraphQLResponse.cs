/*
 * Top-level GraphQL response body holding data, errors and extensions as raw JSON.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Common.GraphQL
{
	public class GraphQLResponse
	{
		public JObject Data { get; set; }
		public GraphQLError[] Errors { get; set; }
		public JObject Extensions { get; set; }
	}
}
