/*
 * A mutable list of filters serialized as one filter group; the search code appends to it and
 * reads Count to stop adding at three.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    internal class FilterGroup
    {
        [JsonProperty]
        internal Filter[] Filters => _filters.ToArray();

        internal int Count => _filters.Count;

        internal void Add(Filter filter)
        {
            _filters.Add(filter);
        }

        internal void Add(IEnumerable<Filter> filters)
        {
            _filters.AddRange(filters);
        }


        private readonly List<Filter> _filters = new List<Filter>();

        internal FilterGroup(IEnumerable<Filter> filters)
        {
            Add(filters);
        }

        internal FilterGroup(Filter filter)
        {
            Add(filter);
        }

    }
}
