using System.Collections.Generic;
using Newtonsoft.Json;

namespace CrmAddin.Pipedrive.Api
{
    internal class SearchData<T>
    {
        [JsonProperty("items")]
        public List<SearchItem<T>> Items { get; set; }
    }
}
