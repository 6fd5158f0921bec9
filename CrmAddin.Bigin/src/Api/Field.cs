using Newtonsoft.Json;

namespace CrmAddin.Bigin.Api
{
    // A module's field from settings/fields; email and phone fields are mapped by their data type.
    public class Field
    {
        [JsonProperty("api_name")]
        public string ApiName { get; set; }

        [JsonProperty("display_label")]
        public string DisplayLabel { get; set; }

        [JsonProperty("data_type")]
        public string DataType { get; set; }
    }
}
