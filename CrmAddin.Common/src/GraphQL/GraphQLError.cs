/*
 * Shape of one entry in a GraphQL response's errors list, including source locations.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Common.GraphQL
{
	public class GraphQLError
	{
		public string Message { get; set; }
		public GraphQLErrorLocation[] Locations { get; set; }
		public JArray Path { get; set; }
		public JObject Extensions { get; set; }
	}
}
