using Newtonsoft.Json;

namespace CrmAddin.Monday.Api.Types
{
	/// <summary>
	/// Represents a (optionally) paged result when querying items.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof (Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public class ItemsPage
	{
		/// <summary>The cursor for the next page, or <c>null</c> if there is no next page.</summary>
		public string Cursor { get; set; }

		/// <summary>The items on this page</summary>
		public Item[] Items { get; set; }
	}
}
