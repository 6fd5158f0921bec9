/*
 * Holds one page of a list or export call: records plus continuation state.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.ServiceTitan.Api
{
    public class ListResponse
    {
        public bool HasMore { get; set; }

        public string ContinueFrom { get; set; }

        public JObject[] Data { get; set; }
    }
}
