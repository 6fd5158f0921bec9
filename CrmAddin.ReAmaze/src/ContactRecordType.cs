/*
 * Turns contact JSON from the add-in's REST client into address-book records, for both paged
 * listing and search. ListAsync and SearchAsync fetch a contacts array, then take each contact in
 * turn through LookupAdditonalIdentities to attach its extra identities before
 * GetAddressBookRecordFromJson flattens it into fields. GetIdType picks which key identifies a
 * contact, and its result is used both in the identities request path and in the record id. The
 * class also declares which show and phone-activity operations this record type supports and how
 * API properties map to address-book descriptors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.ReAmaze.Api
{
    class ContactRecordType : CrmRecordType
    {
        internal static string SingularName { get { return "Contact"; } }
        internal static string PluralName { get { return SingularName + "s"; } }

        /// <summary>
        /// The record id and email field are only built when this property is present; see
        /// GetAddressBookRecordFromJson.
        /// </summary>
        protected override string IdProperty { get { return "friendly_name"; } }

        public override bool SupportsShowRecord { get { return true; } }
        public override bool SupportsShowRecordInEditMode { get { return true; } }
        public override bool SupportsCreatePhoneActivity { get { return true; } }
        public override bool SupportsCreatePhoneActivityAndShow { get { return true; } }
        public override bool SupportsCreatePhoneActivityAndEdit { get { return false; } }

        /// <summary>
        /// Translates API properties into descriptors; email appears here as well as name and
        /// mobile.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor> {
            { "name", AddressBookFieldDescriptor.ContactName},
            { "mobile", AddressBookFieldDescriptor.Phone},
            { "email", AddressBookFieldDescriptor.Email}
        };
        /// <summary>
        /// The reverse mapping covers only contact name and phone.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string> {
            { AddressBookFieldDescriptor.ContactName, "name" },
            { AddressBookFieldDescriptor.Phone, "mobile" }
        };
        /// <summary>
        /// A contact name is the only descriptor required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.ContactName };

        public ContactRecordType(ICrmAddin addin)
            : base(addin, "Contact", "Contact", true, false, null, false)
        {
        }

        internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
        {
            // A missing contacts key yields null, which the cast passes through, so the ?? turns
            // it into an empty array and the loop simply does nothing.
            var registrars = (JArray)(await ((ReAmazeAddin)Addin).Client.ListAsync("contacts", pageNumber, pageSize).ConfigureAwait(false))["contacts"] ?? new JArray();

            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var tasks = new List<Task>();

                // Contacts are handled one at a time, each awaiting its own identities request
                // before conversion, so results come out in the order the API returned them.
                foreach (JObject item in registrars.Cast<JObject>())
                {
                    var result = await LookupAdditonalIdentities(item).ConfigureAwait(false);
                    var record = GetAddressBookRecordFromJson(result);
                    results.Add(record);
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);

                return results.ToArray();
            }
        }

        (string, string) GetIdType(JObject json)
        {
            // Precedence is email, then mobile, then friendly_name; a contact with none of the
            // three returns a null id with type friendly_name.
            string id = "";
            string type = "";
            if (((string)json["email"]) != null)
            {
                id = (string)json["email"];
                type = "email";
            }
            else if (((string)json["mobile"]) != null)
            {
                id = ((string)json["mobile"]);
                type = "mobile";
            }
            else
            {
                id = ((string)json["friendly_name"]);
                type = "friendly_name";
            }
            return (id, type);
        }
        async Task<JObject>
            LookupAdditonalIdentities(JObject json)
        {
            var addin = Addin as ReAmazeAddin;
            var (id, type) = GetIdType(json);
            try
            {
                var done = await addin.Client.ListAsync($"contacts/{id}/identities", 1, 100).ConfigureAwait(false);
                // This changes the caller's JObject in place, and that same object is returned.
                json["identities"] = done["identities"];
            }
            catch (Exception ex)
            {
                // Any failure is logged and the contact is returned without identities, so one
                // failed lookup does not stop the whole listing.
                Logger.Exception(ex);
            }
            return json;
        }

        public override AddressBookRecord GetAddressBookRecordFromJson(JObject json)
        {
            // Name and primary mobile are always added, even when their values are null.
            var fields = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, (string)json["name"]),
                new AddressBookField(AddressBookFieldDescriptor.Phone, (string)json["mobile"]),
            };

            var id = (string)json[IdProperty];


            var (theid, thetype) = GetIdType(json);
            // Without a friendly_name the record gets a null id and only the name and phone
            // fields.
            if (id != null)
            {
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Email, (string)json["email"]));
                id = JObject.FromObject(new { id = theid, type = thetype }).ToString();
                if (json["identities"] != null)
                {
                    var phones = new List<string>();
                    var emails = new List<string>();
                    foreach (var item in json["identities"])
                    {
                        var theidentifier = (string)item["identifier"];
                        switch (((string)item["type"]))
                        {
                            case "email":
                                // Identities that repeat the primary email or mobile are skipped
                                // so they don't appear twice; identities of any other type fall
                                // through the switch and are ignored.
                                if ((string)json["email"] != theidentifier)
                                    emails.Add(theidentifier);
                                break;
                            case "mobile":
                                if ((string)json["mobile"] != theidentifier)
                                    phones.Add(theidentifier);
                                break;
                        }
                    }
                    // The first extra number reuses the plain Phone descriptor and later ones are
                    // renamed Phone1, Phone2 and so on; two extra numbers give Phone and Phone1
                    // next to the primary mobile field.
                    for (var i = 0; i < phones.Count; i++)
                    {
                        if (i == 0)
                            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Phone, phones[i]));
                        else
                            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone" + i), phones[i]));
                    }
                    // Same naming as phones: extra emails b and c become Email and Email1.
                    for (var i = 0; i < emails.Count; i++)
                    {
                        if (i == 0)
                            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Email, emails[i]));
                        else
                            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Email.CloneWithNewName("Email" + i), emails[i]));
                    }

                }
            }

            return new AddressBookRecord(this, id, fields.ToArray());
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var query = "";

            // Each later criterion that is set replaces the query rather than adding to it, so the
            // precedence is email, then phone digits, then places, then names; if none is set the
            // query stays an empty string.
            if (((searchParameters.Names != null) && (searchParameters.Names.Length > 0)))
            {
                query = string.Join(" ", searchParameters.Names);
            }
            if (((searchParameters.Places != null) && (searchParameters.Places.Length > 0)))
            {
                query = string.Join(" ", searchParameters.Places);
            }
            if (((searchParameters.TelephoneNumber != null) && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.SearchDigits)))
            {
                query = searchParameters.TelephoneNumber.SearchDigits;
            }
            if ((!string.IsNullOrEmpty(searchParameters.EmailAddress)))
            {
                query = searchParameters.EmailAddress;
            }

            // The query is URL-escaped before it is placed in the path; a missing contacts key
            // becomes an empty array.
            var registrars = (JArray)(await ((ReAmazeAddin)Addin).Client.SearchAsync($"contacts?q={Uri.EscapeDataString(query)}").ConfigureAwait(false))["contacts"] ?? new JArray();

            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var tasks = new List<Task>();

                // Same sequential enrichment and conversion as in ListAsync.
                foreach (JObject item in registrars.Cast<JObject>())
                {
                    var result = await LookupAdditonalIdentities(item).ConfigureAwait(false);
                    var record = GetAddressBookRecordFromJson(result);
                    results.Add(record);
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);

                return results.ToArray();
            }
        }
    }
}
