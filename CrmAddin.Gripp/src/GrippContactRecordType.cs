/*
 * Maps Gripp contact records to and from address book records, for a type that supports multiple
 * address books. On reading, the company's search name fills the company field. On writing, the
 * company field is sent back as a numeric company id. Contact address book ids have three
 * colon-separated parts: the type id, the record id and the company id. GetAbrIdFromJson builds
 * them and GetRecordIdFromAbrId takes them apart.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Gripp
{
    internal class GrippContactRecordType : GrippRecordType
    {
        internal GrippContactRecordType(GrippAddin addin)
            : base(addin, "contact", SingularName, supportsMultipleAddressBooks: true, alwaysFetchDetails: false)
        {
        }

        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";
        /// <summary>
        /// Mobile is the Phone descriptor under another name, and both maps below share this one
        /// instance.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// Reading takes company.searchname into CompanyName, but writing sends CompanyName as
        /// company, which GetJsonFromAddressBookRecord then converts to an integer.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "company.searchname", AddressBookFieldDescriptor.CompanyName },
            { "firstname", AddressBookFieldDescriptor.FirstName },
            { "lastname", AddressBookFieldDescriptor.LastName },
            { "email", AddressBookFieldDescriptor.Email },
            { "phone", AddressBookFieldDescriptor.Phone },
            { "mobile", Mobile },
            { "notes", AddressBookFieldDescriptor.Notes },
            { "department", AddressBookFieldDescriptor.Department },
            { "function", AddressBookFieldDescriptor.JobTitle }
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "company" },
            { AddressBookFieldDescriptor.FirstName, "firstname" },
            { AddressBookFieldDescriptor.LastName, "lastname" },
            { AddressBookFieldDescriptor.Email, "email" },
            { AddressBookFieldDescriptor.Phone, "phone" },
            { Mobile, "mobile" },
            { AddressBookFieldDescriptor.Notes, "notes" },
            { AddressBookFieldDescriptor.Department, "department" },
            { AddressBookFieldDescriptor.JobTitle, "function" }
        };

        /// <summary>
        /// Contacts list company name and last name as their required fields.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
            AddressBookFieldDescriptor.CompanyName,
            AddressBookFieldDescriptor.LastName
        };

        protected override int GetRecordIdFromAbrId(string abrId)
        {
            var tokens = abrId.Split(':');
            // For contact:42:7 the tokens are contact, 42 and 7, giving 42. Any other token count,
            // or a non-numeric middle part, throws FormatException.
            if ((tokens.Length != 3) || !int.TryParse(tokens[1], out var recordId))
                throw new FormatException($"Address book record id is not in the correct format. Id: {abrId}.");
            return recordId;
        }

        public override string GetAbrIdFromJson(JObject json)
        {
            var abrId = base.GetAbrIdFromJson(json);
            if (abrId == null) return null;
            // The company id is appended as a third part. A missing company token leaves the id
            // ending in a colon.
            return abrId + ":" + (string)json.SelectToken("company.id");
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);

            // If the company value parses as an integer, it replaces the string. Otherwise,
            // including when it is missing, the field is left as it is and a warning is logged.
            var companyId = (string)json["company"];
            if (int.TryParse(companyId, out var intCompanyId))
            {
                json.Remove("company");
                json["company"] = intCompanyId;
            }
            else
                Logger.Warning($"Cannot convert company id '{companyId}' to integer.");

            return json;
        }
    }
}
