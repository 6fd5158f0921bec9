using Newtonsoft.Json.Linq;

namespace CrmAddin.Mindbody.Api
{
    // A page of GET client/clients: the clients as they came and the paging the service reports.
    internal class ClientsResponse
    {
        public JObject PaginationResponse { get; set; }

        public JObject[] Clients { get; set; }

        public int TotalResults => (int?)PaginationResponse?["TotalResults"] ?? Clients?.Length ?? 0;
    }
}
