/*
 * Body for a search request, holding filter groups, sort rules, the properties to return, a page
 * size and an After cursor. Ignoring null values leaves out unset members, such as After on the
 * first page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CrmAddin.Hubspot.Api.Entities;

namespace CrmAddin.Hubspot.Api.Types
{
	// https://developers.hubspot.com/docs/api/crm/search
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
	internal class SearchBody
	{
		[JsonProperty]
		internal FilterGroup[] FilterGroups { get; set; }
		[JsonProperty]
		internal SortingRule[] Sorts { get; set; }
		[JsonProperty]
		internal string[] Properties { get; set; }
		[JsonProperty]
		internal int Limit { get; set; }
		/// <summary>
		/// Cursor taken from the previous page's Paging.Next.After.
		/// </summary>
		[JsonProperty]
		internal string After { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	internal class SortingRule
	{
		/// <summary>
		/// Values for Direction in each SortingRule.
		/// </summary>
		internal static class SortOrder
		{
			internal const string Descending = "DESCENDING";
			internal const string Ascending = "ASCENDING";
		}

		[JsonProperty]
		internal string PropertyName { get; set; }
		[JsonProperty]
		internal string Direction { get; set; }
	}
}
