/*
 * Lead record with name, company, phone, fax and a billing address, all nullable strings added to
 * the inherited Id and entityApiName; properties missing from the JSON stay null.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class SforceLeadRecord : SforceObjectRecord
    {
        public String? FirstName { get; set; }
        public String? LastName { get; set; }
        public String? Company { get; set; }
        public String? Phone { get; set; }
        public String? Fax { get; set; }
        public String? BillingStreet { get; set; }
        public String? BillingCity { get; set; }
        public String? BillingState { get; set; }
        public String? BillingCountry { get; set; }
        public String? BillingPostalCode { get; set; }
    }
}
