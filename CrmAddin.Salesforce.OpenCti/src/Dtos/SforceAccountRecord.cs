/*
 * Account record fields as nullable strings on top of the shared Id and entityApiName; properties
 * absent from the JSON stay null.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class SforceAccountRecord : SforceObjectRecord
    {
        public String? Name { get; set; }
        public String? Phone { get; set; }
        public String? Fax { get; set; }
        public String? BillingStreet { get; set; }
        public String? BillingCity { get; set; }
        public String? BillingState { get; set; }
        public String? BillingCountry { get; set; }
        public String? BillingPostalCode { get; set; }
    }
}
