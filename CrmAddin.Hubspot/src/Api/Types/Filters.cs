using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	internal class FilterGroup
	{
		// This is probably unnecessary duplication, but it avoids foot-guns because
		// all our uses are immutable - there isn't a conflict between Filter and Filters
		// because the latter is read-only (when serializing) and the former is read write
		// (for deserializing).
		private readonly List<Filter> _filters = new();
		/// <summary>
		/// A fresh copy each read, so adding to this array does not change the group; use Add.
		/// </summary>
		[JsonProperty]
		internal Filter[] Filters => _filters.ToArray();
		internal int Count => _filters.Count;

		internal FilterGroup(IEnumerable<Filter> filters) => Add(filters);
		internal FilterGroup(Filter filter) => Add(filter);

		internal void Add(Filter filter) => _filters.Add(filter);
		internal void Add(IEnumerable<Filter> filters) => _filters.AddRange(filters);
	}

	/// <summary>
	/// Value is object so numbers, strings and booleans serialise with their own JSON type.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	internal class Filter
	{
		internal static class SearchOperator
		{
			internal const string EqualTo = "EQ";
			/// <summary>
			/// CONTAINS_TOKEN matches a whole token within a value, not an arbitrary substring.
			/// </summary>
			internal const string Contains = "CONTAINS_TOKEN";
			internal const string GreaterThan = "GT";
			internal const string AtLeast = "GTE";
			internal const string AtMost = "LTE";
			internal const string HasProperty = "HAS_PROPERTY";
		}

		[JsonProperty]
		internal string PropertyName { get; set; }
		[JsonProperty]
		internal string Operator { get; set; }
		[JsonProperty]
		internal object Value { get; set; }

		internal Filter(string property, string op, object value)
		{
			PropertyName = property;
			Operator = op;
			Value = value;
		}
	}
}
