/*
 * One page of results: the records in Data, and a Count checked when paging.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.AgentOs.Api
{
    public class ListResponse
    {
        public JObject[] Data { get; set; }
        public int Count { get; set; }
        public Link[] Links { get; set; }
    }
}
