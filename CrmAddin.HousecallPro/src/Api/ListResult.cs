/*
 * Receives a paged list response, with the snake-case naming strategy mapping keys such as
 * total_pages onto these properties. GetRecords maps a resource path string, the same form record
 * types pass to their base, onto the matching array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.HousecallPro.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))] public class ListResult
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int TotalPages { get; set; }
        public int TotalItems { get; set; }

        public JObject[] Customers { get; set; }
        public JObject[] Employees { get; set; }
        public JObject[] Leads { get; set; }
        public JObject[] Jobs { get; set; }
        public JObject[] Estimates { get; set; }

        /// <summary>
        /// An unknown id yields an empty array, while a known id returns its property, which stays
        /// null if the response lacked that key.
        /// </summary>
        internal JObject[] GetRecords(string id)
        {
            switch (id)
            {
                default: return new JObject[0];
                case "customers": return Customers;
                case "employees": return Employees;
                case "leads": return Leads;
                case "jobs": return Jobs;
                case "estimates": return Estimates;
                case "customers/:customer_id/addresses": return Addresses;
            }
        }

        public JObject[] Addresses { get; set; }
    }
}
