using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Xero.Accounting.Api
{
    // The Xero Accounting API's contacts (api.xro/2.0): filtered pages of 100, one contact, creation and history notes.
    internal class XeroApiClient : BaseJsonApiClient
    {
        public XeroApiClient(HttpClient httpClient) : base(httpClient)
        {
        }

        internal Task<JObject> GetContactsAsync(string where, int page) =>
            GetAsync<JObject>($"Contacts?where={Uri.EscapeDataString(where)}&page={page}");

        // An unknown contact gives null.
        internal async Task<JObject> GetContactAsync(string id)
        {
            try
            {
                return (await GetAsync<JObject>("Contacts/" + Uri.EscapeDataString(id)).ConfigureAwait(false))["Contacts"]?[0] as JObject;
            }
            catch (XeroException e) when (e.ErrorNumber == (long)HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        internal async Task<JObject> CreateContactAsync(JObject contact) =>
            (JObject)(await PostAsync<JObject>("Contacts", new JObject { ["Contacts"] = new JArray(contact) }).ConfigureAwait(false))["Contacts"][0];

        internal Task AddHistoryAsync(string contactId, string details) =>
            PutAsync("Contacts/" + Uri.EscapeDataString(contactId) + "/History", new JObject { ["HistoryRecords"] = new JArray(new JObject { ["Details"] = details }) });

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            apiException = XeroException.FromHrx(hrx);
            return true;
        }
    }
}
