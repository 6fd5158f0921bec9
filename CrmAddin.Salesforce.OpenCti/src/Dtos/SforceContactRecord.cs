/*
 * Contact record holding name parts, three kinds of phone number, fax, email and a mailing
 * address, all as nullable strings added to the Id and entityApiName inherited from
 * SforceObjectRecord.
 */
using Newtonsoft.Json;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class SforceContactRecord : SforceObjectRecord
    {
        public string? FirstName { get; set; }
        public string? MiddleName { get; set; }
        public string? LastName { get; set; }
        public string? Phone { get; set; }
        public string? MobilePhone { get; set; }
        public string? HomePhone { get; set; }
        public string? Fax { get; set; }
        public string? Email { get; set; }
        public string? MailingStreet { get; set; }
        public string? MailingCity { get; set; }
        public string? MailingState { get; set; }
        public string? MailingCountry { get; set; }
        public string? MailingPostalCode { get; set; }
    }
}
