/*
 * Describes how an Acumatica contact record maps onto address book fields. The endpoint expands
 * the nested Address object so its properties can be read. Two dictionaries translate between
 * dotted JSON token paths and field descriptors, one for each direction, and they must stay exact
 * inverses so that a field read through one map is written back to the same property through the
 * other. GetAbrIdFromJson builds a three-part identifier from values in the record.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Acumatica.Api
{
    class ContactRecordType : AcumaticaRecordType
    {
        internal static string SingularName => "Contact";
        internal static string PluralName => "Contacts";

        /// <summary>
        /// The three placeholders are filled by GetAbrIdFromJson in the order contact id, record
        /// id, business account; for example ContactID C1, id g and BusinessAccount B1 give base.Id
        /// followed by /C1/g/B1.
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}/{1}/{2}";

        /// <summary>
        /// Expanding Address is what makes the Address.* paths in both maps resolve; without it
        /// those tokens are absent from the JSON and SelectToken finds nothing for them.
        /// </summary>
        public override string EntityApiEndPoint => "Contact?$expand=Address";

        /// <summary>
        /// SelectToken treats each dot as a step into a nested object, so ContactID.value reads the
        /// value member inside ContactID; every key in the maps below follows that form, and
        /// Phone2, Phone3 and Street2 are used unqualified rather than through
        /// AddressBookFieldDescriptor.
        /// </summary>
        protected override string IdProperty => "ContactID.value";

        /// <summary>
        /// Only a missing contact id yields null. A missing id or business account still produces a
        /// string, because string.Format renders a null argument as empty, so C1 with no id and
        /// business account B1 becomes base.Id plus /C1//B1.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            var cid = (string)json.SelectToken(IdProperty); // contactId
            var id = (string) json.SelectToken("id");       // system guid id
            var cmpid = (string) json.SelectToken("BusinessAccount.value");
            return cid == null ? null : string.Format(IdFormat, cid, id, cmpid);
        }

        // A map between properties on the Acumatica json and AddressBookFieldDescriptors
        // https://help.acumatica.com/(W(3))/Main?ScreenId=ShowWiki&pageid=10e53c98-762a-467f-9369-be0508034108
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "CompanyName.value",              AddressBookFieldDescriptor.CompanyName},

                { "FirstName.value",                AddressBookFieldDescriptor.FirstName},
                { "LastName.value",                 AddressBookFieldDescriptor.LastName},
                { "Phone1.value",                   AddressBookFieldDescriptor.Phone},
                { "Phone2.value",                   Phone2},
                { "Phone3.value",                   Phone3},

                { "Address.AddressLine1.value",     AddressBookFieldDescriptor.Street},
                { "Address.AddressLine2.value",     Street2},
                { "Address.City.value",             AddressBookFieldDescriptor.City},
                { "Address.State.value",            AddressBookFieldDescriptor.State},
                { "Address.Country.value",          AddressBookFieldDescriptor.Country},
                { "Address.PostalCode.value",       AddressBookFieldDescriptor.PostalCode},

                { "Email.value",                    AddressBookFieldDescriptor.Email},
                { "WebSite.value",                  AddressBookFieldDescriptor.Website},
                { "note.value",                     AddressBookFieldDescriptor.Notes},
            };

        // the reverse map
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>()
            {
                { AddressBookFieldDescriptor.CompanyName,       "CompanyName.value"},

                { AddressBookFieldDescriptor.FirstName,         "FirstName.value"},
                { AddressBookFieldDescriptor.LastName,          "LastName.value"},
                { AddressBookFieldDescriptor.Phone,             "Phone1.value"},
                { Phone2,                                       "Phone2.value"},
                { Phone3,                                       "Phone3.value"},

                { AddressBookFieldDescriptor.Street,            "Address.AddressLine1.value"},
                { Street2,                                      "Address.AddressLine2.value"},
                { AddressBookFieldDescriptor.City,              "Address.City.value"},
                { AddressBookFieldDescriptor.State,             "Address.State.value"},
                { AddressBookFieldDescriptor.Country,           "Address.Country.value"},
                { AddressBookFieldDescriptor.PostalCode,        "Address.PostalCode.value"},

                { AddressBookFieldDescriptor.Email,             "Email.value"},
                { AddressBookFieldDescriptor.Website,           "WebSite.value"},
                { AddressBookFieldDescriptor.Notes,             "note.value"},
            };

        /// <summary>
        /// Built once per instance, unlike the customer and vendor types, which build a new array
        /// on each access; a contact requires only a company name.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.CompanyName,
        };

        /// <summary>
        /// Both name arguments are the same literal as SingularName.
        /// </summary>
        public ContactRecordType(ICrmAddin addin) : base(addin, "Contact", "Contact") { }
    }
}
