using Newtonsoft.Json;

namespace CrmAddin.Pipedrive.Api
{
    internal class SearchItem<T>
    {
        [JsonProperty("item")]
        public T Item { get; set; }
    }
}
