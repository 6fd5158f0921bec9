using Newtonsoft.Json.Linq;

namespace CrmAddin.Bigin.Api
{
    // The outcome of one record's insert, or an error body: {"code", "status", "message", "details"}.
    public class ZohoResult
    {
        public string Code { get; set; }

        public string Status { get; set; }

        public string Message { get; set; }

        public JObject Details { get; set; }
    }
}
