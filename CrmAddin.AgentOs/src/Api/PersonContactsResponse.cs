/*
 * A person's OID with linked contacts, each queued by the cursor as a record.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.AgentOs.Api
{
    public class PersonContactsResponse
    {
        public string OID { get; set; }
        public JObject[] LinkedContacts { get; set; }
    }
}
