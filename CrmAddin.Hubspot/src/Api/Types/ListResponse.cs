/*
 * One page of list results, where Paging.Next.After holds the cursor for the next page. Paging
 * stays null when the response omits it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	[JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
	public class ListResponse<T>
	{
		public T[] Results { get; set; }
		public Paging? Paging { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
	public class Paging
	{
		public PagingCursor Next { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
	public class PagingCursor
	{
		public string After { get; set; }
	}
}
