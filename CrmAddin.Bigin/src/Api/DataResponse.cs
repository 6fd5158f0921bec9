using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Bigin.Api
{
    // Records of a list, search or related list; a record's e-mails come under "email_related_list".
    public class DataResponse
    {
        public JObject[] Data { get; set; }

        [JsonProperty("email_related_list")]
        public JObject[] Emails { get; set; }

        public ResponseInfo Info { get; set; }
    }
}
