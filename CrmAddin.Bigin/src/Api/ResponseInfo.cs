using Newtonsoft.Json;

namespace CrmAddin.Bigin.Api
{
    public class ResponseInfo
    {
        [JsonProperty("more_records")]
        public bool MoreRecords { get; set; }
    }
}
