/*
 * Turns contact JSON from the API into address-book records. Two static maps link JSON property
 * names to field descriptors in each direction. GetFieldValue changes how the picture and
 * company-name fields are read before falling back to the base logic. GetAddressBookRecordFromJson
 * takes the base record and appends email and phone fields built from the contact's
 * "contactInformation" entries, creating numbered descriptors as it goes. Record ids nest the
 * contact under its organization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Misc;

namespace CrmAddin.Belnono.Api
{
    internal class ContactRecordType : CrmRecordType
    {
        internal static string SingularName => "Contact";
        /// <summary>
        /// Evaluates to "Contacts".
        /// </summary>
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Creating phone activities is switched off for contacts.
        /// </summary>
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;
        // The add-in searches both types in one call (BelnonoAddin.Search).
        public override System.Threading.Tasks.Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new NotSupportedException();

        /// <summary>
        /// The thumbnail key maps to Picture, but GetFieldValue intercepts Picture and never reads
        /// this key.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                ["displayName"] = AddressBookFieldDescriptor.ContactName,
                ["organizationName"] = AddressBookFieldDescriptor.CompanyName,
                ["department"] = AddressBookFieldDescriptor.Department,
                ["function"] = AddressBookFieldDescriptor.JobTitle,
                ["contact/:id/thumbnail"] = AddressBookFieldDescriptor.Picture
            };

        /// <summary>
        /// Picture has no entry here, unlike the forward map above.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                [AddressBookFieldDescriptor.ContactName] = "displayName",
                [AddressBookFieldDescriptor.CompanyName] = "organizationName",
                [AddressBookFieldDescriptor.Department] = "department",
                [AddressBookFieldDescriptor.JobTitle] = "function"
            };

        /// <summary>
        /// Empty, so no descriptor is required for a contact.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[0];

        public ContactRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName)
        {
        }

        /// <summary>
        /// Example: id "7" with organizationId "3" gives "organization/3/organization-contact/7".
        /// If either key is absent, the result is null.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            if (json.ContainsKey("id") && json.ContainsKey("organizationId"))
            {
                string id = (string)json["id"];
                string orgId = (string)json["organizationId"];
                return "organization/" + orgId + "/organization-contact/" + id;
            }
            return null;
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            if (descriptor == AddressBookFieldDescriptor.Picture)
            {
                // The Picture value is the contact's id string, not image data.
                return (string)json["contactId"];
            }

            if (descriptor == AddressBookFieldDescriptor.CompanyName)
            {
                // Falls back to organizationCode when the name is blank. Example: organizationName
                // "  " and organizationCode " AC1 " give "AC1". If both are missing, the result is
                // null.
                string text = (string)json["organizationName"];
                if (string.IsNullOrWhiteSpace(text))
                {
                    text = (string)json["organizationCode"];
                }
                return text?.Trim();
            }

            return base.GetFieldValue(descriptor, property, json);
        }

        public override AddressBookRecord GetAddressBookRecordFromJson(JObject json)
        {
            var record = base.GetAddressBookRecordFromJson(json);
            // Copies the base fields so the extra email and phone fields can be appended.
            var fields = new List<AddressBookField>(record.Fields);

            // The counters are local to each record, so numbering starts again at 1 for every
            // contact.
            int emailIndex = 0, phoneIndex = 0;
            // A missing "contactInformation" array gives an empty loop, and the record keeps only
            // its base fields.
            var cis = json["contactInformation"]?.ToObject<ContactInformation[]>() ?? Array.Empty<ContactInformation>();
            foreach (var contactInformation in cis)
            {
                AddressBookFieldDescriptor fieldDescriptor = null;
                // An entry holding both '@' and '.' counts as an email. This test comes first, so
                // an entry that would also pass the digit test still becomes an email.
                if (contactInformation.Data.Contains("@") && contactInformation.Data.Contains("."))
                {
                    string name = $"Email {++emailIndex}";
                    // The id is the add-in's Id plus the label, for example "#Email 1" after that
                    // prefix. It is the key passed to DynamicDescriptors.GetOrAdd. The new
                    // descriptor takes the standard Email descriptor's Ordinal.
                    string id = Addin.Id + "#" + name;
                    fieldDescriptor = DynamicDescriptors.GetOrAdd(id, new AddressBookFieldDescriptor(id, FieldType.Email, FieldWellKnownName.Email, name, AddressBookFieldDescriptor.Email.Ordinal));
                }
                else if (contactInformation.Data.Count(ch => char.IsDigit(ch)) > 3)
                {
                    // Reached only when more than three characters are digits. "555-1234" has 7
                    // digits and becomes a phone; "+1 23" has 3 and is dropped. The Description is
                    // part of the label, as in "Phone 2 (Mobile)", so different descriptions give
                    // different descriptor ids.
                    string name = $"Phone {++phoneIndex} ({contactInformation.Description})";
                    string id = Addin.Id + "#" + name;
                    fieldDescriptor = DynamicDescriptors.GetOrAdd(id, new AddressBookFieldDescriptor(id, FieldType.Phone, FieldWellKnownName.Phone, name, AddressBookFieldDescriptor.Phone.Ordinal));
                }

                // Entries matching neither rule are skipped, and they do not advance either
                // counter.
                if (fieldDescriptor != null)
                {
                    fields.Add(new AddressBookField(fieldDescriptor, contactInformation.Data));
                }
            }
            // Rebuilds the record with the same Type and Id but the extended field list.
            return new AddressBookRecord(record.Type, record.Id, fields.ToArray());
        }
    }
}
