namespace CrmAddin.Kustomer.Api.Types
{
    public class Links
    {
        [Newtonsoft.Json.JsonProperty("next")]
        public string Next { get; set; }
    }
}
