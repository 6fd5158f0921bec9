namespace CrmAddin.Kustomer.Api.Types
{
    public class SingleResult<T>
    {
        [Newtonsoft.Json.JsonProperty("data")]
        public Data<T> Data { get; set; }
    }
}
