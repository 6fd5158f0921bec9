/*
 * Holds a list reply: matching objects in Result, plus referenced entities.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Weclapp.Api
{
    public class WeclappApiResponse
    {
        public JObject[] Result { get; set; }
        public JObject ReferencedEntities { get; set; }
    }
}
