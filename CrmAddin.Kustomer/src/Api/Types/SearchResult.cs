namespace CrmAddin.Kustomer.Api.Types
{
    public class SearchResult
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public Data<CustomerAttributes>[] Data { get; set; }
        [Newtonsoft.Json.JsonProperty("links")]
        public Links Links { get; set; }
        [Newtonsoft.Json.JsonProperty("meta")]
        public Meta Meta { get; set; }
    }
}
