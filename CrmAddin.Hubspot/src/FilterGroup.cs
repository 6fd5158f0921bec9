/*
 * Collects the filters of one search group; it serializes only as a filters array, while Count
 * lets the search builders keep each group to at most three filters.
 */
namespace CrmAddin.Hubspot
{
  using System.Collections.Generic;
  using System.Linq;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Serialization;

  [JsonObject( NamingStrategyType = typeof( CamelCaseNamingStrategy ) )]
  internal class FilterGroup
  {
    private readonly List<Filter> _filters = new List<Filter>();

    /// <summary>
    /// Returns a copy, so changing the array does not change the group.
    /// </summary>
    [JsonProperty]
    internal Filter[] Filters => _filters.ToArray();

    internal int Count => _filters.Count;

    internal void Add( Filter filter )
    {
      _filters.Add( filter );
    }

    internal void Add( IEnumerable<Filter> filters )
    {
      _filters.AddRange( filters );
    }

    internal FilterGroup( IEnumerable<Filter> filters )
    {
      Add( filters );
    }

    internal FilterGroup( Filter filter )
    {
      Add( filter );
    }
  }
}
