namespace CrmAddin.Kustomer.Api.Types
{
    // One JSON:API resource object: {"type", "id", "attributes"}.
    public class Data<T>
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }
        [Newtonsoft.Json.JsonProperty("attributes")]
        public T Attributes { get; set; }
    }
}
