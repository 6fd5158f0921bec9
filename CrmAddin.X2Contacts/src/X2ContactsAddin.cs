/*
 * Connects an address-book add-in host to a contacts REST service, turning remote contacts into
 * AddressBookRecord objects and turning edited records back into service calls.
 * LoadWithCredentials must run first, because it creates the single _restClient that Save, Delete
 * and Search all use and that Dispose releases. Search and CreateEmptyRecord build records through
 * CreateRecord. Save writes the contact's core fields in one call, then writes the address, phone
 * numbers and e-mails in separate calls. Both directions rely on the same two maps from field
 * descriptors to the service's type strings, so a phone or e-mail kind added to a map is read and
 * written alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Device.CalneTo.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.X2Contacts {
    /// <summary>
    /// Address-book add-in exposing one contact record type, with search, create/update/delete and
    /// two host-performed actions.
    /// </summary>
    [CrmAddinDescription(Author = "Galnotec", Description = AddinDescription)]
    public class X2ContactsAddin : CrmAddinBase, IPersistentCrmAddin, ICrmAddin, IModifyFeature, ISearchFeature, IDisposable, IActionFeature {

        /// <summary>
        /// Type strings the service uses to tag phone numbers; they are compared case-insensitively
        /// against the service's values.
        /// </summary>
        internal const string HomeNumber = "home";
        internal const string WorkNumber = "work";
        internal const string MobileNumber = "mobile";
        internal const string PrivateNumber = "private";
        internal const string OtherNumber = "other";

        /// <summary>
        /// E-mail type strings; they reuse some of the phone type strings but are looked up only
        /// through EmailDescriptorToType.
        /// </summary>
        internal const string WorkEmail = "work";
        internal const string PrivateEmail = "private";
        internal const string OtherEmail = "other";

        /// <summary>
        /// These three custom text fields each pass the same ExtraFields member by reference to
        /// NextField, and static initializers run in textual order, so those calls happen in the
        /// order written.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor SkypeDescriptor = new AddressBookFieldDescriptor(
            "8C09048A-4F95-4B33-A1EB-E1BB4A27FB47", FieldType.Text, FieldWellKnownName.Custom, "Skype", AddressBookFieldDescriptor.NextField(ref AddressBookFieldDescriptor.ExtraFields));

        internal static readonly AddressBookFieldDescriptor TwitterDescriptor = new AddressBookFieldDescriptor(
            "8C09048A-4F95-4B33-A1EB-E1BB4A27FB48", FieldType.Text, FieldWellKnownName.Custom, "Twitter", AddressBookFieldDescriptor.NextField(ref AddressBookFieldDescriptor.ExtraFields));

        internal static readonly AddressBookFieldDescriptor FacebookDescriptor = new AddressBookFieldDescriptor(
            "8C09048A-4F95-4B33-A1EB-E1BB4A27FB49", FieldType.Text, FieldWellKnownName.Custom, "Facebook", AddressBookFieldDescriptor.NextField(ref AddressBookFieldDescriptor.ExtraFields));

        /// <summary>
        /// Reuses the contact-name field under a new label, taking its ordinal from the NameFields
        /// counter.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor DisplayNameDescriptor = AddressBookFieldDescriptor.ContactName.ButWithName("Display name", ordinal: AddressBookFieldDescriptor.NextField(ref AddressBookFieldDescriptor.NameFields));
        /// <summary>
        /// The ordinal is one below the last-name ordinal, tying this field's position to LastName
        /// rather than to a counter.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor PrepositionDescriptor = new AddressBookFieldDescriptor(
            "3ED440C6-FBDF-4373-9194-5BD1F4E9937A", FieldType.Text, FieldWellKnownName.Custom, "Preposition", AddressBookFieldDescriptor.LastName.Ordinal - 1);

        /// <summary>
        /// Read in Save and passed as the first argument of CreateOrUpdateContact.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor IntegrationIdDescriptor = new AddressBookFieldDescriptor(
            "053ABD76-F7C5-4C34-B1F8-48CF2022BB44", FieldType.Text, FieldWellKnownName.Custom, "Integration ID", AddressBookFieldDescriptor.NextField(ref AddressBookFieldDescriptor.BottomFields));

        /// <summary>
        /// Five copies of the phone descriptor that differ only by name, one per service number
        /// type; the maps below tell them apart.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor HomeNumberDescriptor = AddressBookFieldDescriptor.Phone.ButWithName("Phone (home)");
        internal static readonly AddressBookFieldDescriptor WorkNumberDescriptor = AddressBookFieldDescriptor.Phone.ButWithName("Phone (work)");
        internal static readonly AddressBookFieldDescriptor MobileNumberDescriptor = AddressBookFieldDescriptor.Phone.ButWithName("Phone (mobile)");
        internal static readonly AddressBookFieldDescriptor PrivateNumberDescriptor = AddressBookFieldDescriptor.Phone.ButWithName("Phone (private)");
        internal static readonly AddressBookFieldDescriptor OtherNumberDescriptor = AddressBookFieldDescriptor.Phone.ButWithName("Phone (other)");

        internal static readonly AddressBookFieldDescriptor WorkEmailDescriptor = AddressBookFieldDescriptor.Email.ButWithName("E-mail (work)");
        internal static readonly AddressBookFieldDescriptor PrivateEmailDescriptor = AddressBookFieldDescriptor.Email.ButWithName("E-mail (private)");
        internal static readonly AddressBookFieldDescriptor OtherEmailDescriptor = AddressBookFieldDescriptor.Email.ButWithName("E-mail (other)");

        /// <summary>
        /// Maps each phone descriptor to its service type. CreateRecord uses it to pick numbers,
        /// and Save uses it to decide whether to add, update or delete each number.
        /// </summary>
        private static readonly Dictionary<AddressBookFieldDescriptor, string> NumberDescriptorToType =
            new Dictionary<AddressBookFieldDescriptor, string> {
                { HomeNumberDescriptor, HomeNumber },
                { WorkNumberDescriptor,  WorkNumber },
                { MobileNumberDescriptor, MobileNumber },
                { PrivateNumberDescriptor, PrivateNumber },
                { OtherNumberDescriptor, OtherNumber },
            };

        /// <summary>
        /// Same role as NumberDescriptorToType, for the three e-mail kinds.
        /// </summary>
        private static readonly Dictionary<AddressBookFieldDescriptor, string> EmailDescriptorToType =
            new Dictionary<AddressBookFieldDescriptor, string> {
                { WorkEmailDescriptor, WorkEmail },
                { PrivateEmailDescriptor, PrivateEmail },
                { OtherEmailDescriptor, OtherEmail },
            };

        /// <summary>
        /// Builds a record from a service contact, or an all-null record with a null id when c is
        /// null. Numbers and e-mails of a type not in the maps are dropped, and only the first
        /// address is used.
        /// </summary>
        public static AddressBookRecord CreateRecord(X2ContactsAddin addin, Device.CalneTo.Client.RestDTO.ContactDataContactDto c = null) {
            // A null contact or null lists become empty arrays, so the lookups below yield null
            // values instead of throwing.
            var nums = c?.Numbers ?? Array.Empty<Device.CalneTo.Client.RestDTO.ContactNumberDto>();
            var emails = c?.Emails ?? Array.Empty<Device.CalneTo.Client.RestDTO.ContactEmailDto>();

            // Every map key gets an entry, with a null value when there is no match. For a given
            // type only the first match counts: with numbers ("Mobile","123") and
            // ("mobile","456"), the mobile field becomes "123".
            var typed = NumberDescriptorToType
                .Select(s => {
                    var v = nums
                        .FirstOrDefault(f => f.Type.Equals(s.Value, StringComparison.OrdinalIgnoreCase))
                        ?.Number;
                    return new { Key = s.Key, v };
                })
                .ToDictionary(d => d.Key, d => d.v);
            var typedEmail = EmailDescriptorToType
                .Select(s => {
                    var v = emails
                        .FirstOrDefault(f => f.Type.Equals(s.Value, StringComparison.OrdinalIgnoreCase))
                        ?.Email;
                    return new { Key = s.Key, v };
                })
                .ToDictionary(d => d.Key, d => d.v);
            // Any further addresses the contact has are not mapped.
            var address = c?.Addresses?.FirstOrDefault();

            return new AddressBookRecord(
                addin.DefaultRecordType, c?.ContactId, new AddressBookField(AddressBookFieldDescriptor.Title, c?.Title),
                new AddressBookField(AddressBookFieldDescriptor.FirstName, c?.FirstName),
                new AddressBookField(AddressBookFieldDescriptor.LastName, c?.LastName),
                new AddressBookField(DisplayNameDescriptor, c?.DisplayName),
                new AddressBookField(AddressBookFieldDescriptor.JobTitle, c?.JobTitle),
                new AddressBookField(AddressBookFieldDescriptor.Department, c?.Department),
                new AddressBookField(HomeNumberDescriptor, typed.GetValueOrDefault(HomeNumberDescriptor)),
                new AddressBookField(WorkNumberDescriptor, typed.GetValueOrDefault(WorkNumberDescriptor)),
                new AddressBookField(MobileNumberDescriptor, typed.GetValueOrDefault(MobileNumberDescriptor)),
                new AddressBookField(PrivateNumberDescriptor, typed.GetValueOrDefault(PrivateNumberDescriptor)),
                new AddressBookField(OtherNumberDescriptor, typed.GetValueOrDefault(OtherNumberDescriptor)),
                new AddressBookField(WorkEmailDescriptor, typedEmail.GetValueOrDefault(WorkEmailDescriptor)),
                new AddressBookField(PrivateEmailDescriptor, typedEmail.GetValueOrDefault(PrivateEmailDescriptor)),
                new AddressBookField(OtherEmailDescriptor, typedEmail.GetValueOrDefault(OtherEmailDescriptor)),
                new AddressBookField(AddressBookFieldDescriptor.Website, c?.Website),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, c?.Company),
                new AddressBookField(AddressBookFieldDescriptor.Building, address?.Number),
                new AddressBookField(AddressBookFieldDescriptor.Street, address?.Street),
                new AddressBookField(AddressBookFieldDescriptor.City, address?.City),
                new AddressBookField(AddressBookFieldDescriptor.Country, address?.Country),
                new AddressBookField(AddressBookFieldDescriptor.County, address?.County),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, address?.Postcode)
            );
        }
        /// <summary>
        /// Null until LoadWithCredentials completes.
        /// </summary>
        private Device.CalneTo.Client.RestClient _restClient;

        private const string AddinDescription = "ZenlaVio";

        /// <summary>
        /// Sets up one record type and makes it the only entry in RecordTypes.
        /// </summary>
        public X2ContactsAddin(string id) : base(id) {
            DefaultRecordType = new AddressBookRecordType(this, "#X2_Contact", "Contact", true, true);
            RecordTypes = new[] {
                DefaultRecordType
    };
        }

        internal AddressBookRecordType DefaultRecordType { get; }

        public override string Description => AddinDescription;

        /// <summary>
        /// This add-in is loaded only through LoadWithCredentials, so the base storage-based load
        /// always fails.
        /// </summary>
        public override Task Load(IKeyValueStorage storage) {
            throw new NotSupportedException("Please use LoadWithCredentials method");
        }

        public override Task Unload() {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the REST client from the password and server in the credentials, and replaces any
        /// earlier client.
        /// </summary>
        public async Task LoadWithCredentials(LoginCredentials creds, string partnerId) {
            _restClient = await Device.CalneTo.Client.RestClient.Create(creds.Password, creds.Server, Branding.CalneTo.UserAgentWithVersion, HttpClientFactory.Default.CreateHttpClient());
        }

        /// <summary>
        /// Returns a record with every mapped field null and no id, built through CreateRecord.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId) {
            return CreateRecord(this, null);
        }

        /// <summary>
        /// Creates the contact when the record has no id, otherwise updates it. Address, numbers
        /// and e-mails go in follow-up calls, so a failure part-way can leave an existing contact
        /// partly updated.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord a) {
            var isNew = a.Id.IsNullOrEmpty();
            var integrationId = a.GetValue<string>(IntegrationIdDescriptor);

            var title = a.Title;
            var firstName = a.FirstName;
            var preposition = a.GetValue<string>(PrepositionDescriptor);
            var lastName = a.LastName;
            var displayName = a.GetValue<string>(DisplayNameDescriptor);
            var jobTitle = a.JobTitle;
            var department = a.Department;
            var skype = a.GetValue<string>(SkypeDescriptor);
            var twitter = a.GetValue<string>(TwitterDescriptor);
            var facebook = a.GetValue<string>(FacebookDescriptor);
            var website = a.Website;
            var companyName = a.CompanyName;
            var building = a.Building;
            var street = a.Street;
            var city = a.City;
            var country = a.Country;
            var postcode = a.PostalCode;
            var county = a.County;
            // Null strings concatenate as empty, so this is true when any address part has text.
            // For example, only street "Main" gives "Main", which is true.
            var hasAddress = !(building + street + city + country + county + postcode).IsNullOrEmpty();
            // Set only after a new contact is created, so the catch block never deletes an
            // existing contact.
            string rollbackContactId = null;

            try {

                var res =
                    await _restClient.CreateOrUpdateContact(
                        integrationId,
                        title, firstName, preposition, lastName, displayName, jobTitle, department,
                        skype, twitter, facebook, website, companyName, a.Id);

                // For a new contact there is nothing remote to compare against, so every non-empty
                // value is simply added.
                if (isNew) {
                    // Recorded before the follow-up calls so that a failure in any of them deletes
                    // the half-built contact.
                    rollbackContactId = res.Data.Contact.ContactId;
                    if (hasAddress) {
                        await _restClient.AddAddress(
                            rollbackContactId, building, street, city, county, postcode, country);
                    }

                    foreach (var keyValuePair in NumberDescriptorToType) {
                        var value = a.GetValue<string>(keyValuePair.Key);
                        if (!value.IsNullOrEmpty()) {
                            await _restClient.AddNumber(rollbackContactId, keyValuePair.Value, value);
                        }
                    }

                    foreach (var keyValuePair in EmailDescriptorToType) {
                        var value = a.GetValue<string>(keyValuePair.Key);
                        if (!value.IsNullOrEmpty()) {
                            await _restClient.AddEmail(rollbackContactId, keyValuePair.Value, value);
                        }
                    }

                    // Gives the record the id the service assigned.
                    return a.AssignId(res.Data.Contact.ContactId);
                }

                // Only the first remote address is considered, and it is addressed as index 0 in
                // the update and delete calls.
                var addressRes = await _restClient.GetAddresses(a.Id);
                var address = addressRes.Data.Addresses.FirstOrDefault();
                // Three cases: no remote address but local data means add, local data means
                // overwrite index 0, and no local data with a remote address means delete it.
                if (address == null && hasAddress) {
                    await _restClient.AddAddress(a.Id, building, street, city, county, postcode, country);

                } else if(hasAddress) {
                    await _restClient.UpdateAddress(a.Id, 0, building, street, city, county, postcode, country);
                }
                else if (address != null) {
                    await _restClient.DeleteAddress(a.Id, 0);
                }

                // Numbers are reconciled per type by the position of the first remote number with
                // that type.
                var numsRes = await _restClient.GetNumbers(a.Id);
                var numbers = numsRes.Data.Numbers.ToEnumerableWithNullCheck().ToArray();

                foreach (var keyValuePair in NumberDescriptorToType) {
                    var value = a.GetValue<string>(keyValuePair.Key);
                    var type = keyValuePair.Value;
                    // The index counts from zero in the local array of remote numbers and is
                    // passed to the service as the number's position.
                    var index = numbers.FindIndex(i => i.Type.Equals(type, StringComparison.OrdinalIgnoreCase));
                    if (!value.IsNullOrEmpty()) {
                        if (index < 0) {
                            await _restClient.AddNumber(a.Id, keyValuePair.Value, value);
                        }
                        else {
                            // Sends the remote entry's own type string, so its original casing is
                            // kept. For example, "Mobile" at index 1 with value "555" calls
                            // UpdateNumber(id, 1, "Mobile", "555").
                            await _restClient.UpdateNumber(a.Id, index, numbers[index].Type, value);
                        }
                    }
                    else if (index >= 0) {
                        await _restClient.DeleteNumber(a.Id, index);
                        // Drops the deleted entry from the local array so that indices found for
                        // later types match the list as it is after the removal.
                        numbers = numbers.Where((n, i) => i != index).ToArray();
                    }
                }

                // E-mails are re-read and reconciled the same way as numbers.
                var emailsRes = await _restClient.GetEmails(a.Id);
                var emails = emailsRes.Data.Emails.ToEnumerableWithNullCheck().ToArray();

                foreach (var keyValuePair in EmailDescriptorToType) {
                    var value = a.GetValue<string>(keyValuePair.Key);
                    var type = keyValuePair.Value;
                    var index = emails.FindIndex(i => i.Type.Equals(type, StringComparison.OrdinalIgnoreCase));
                    if (!value.IsNullOrEmpty()) {
                        if (index < 0) {
                            await _restClient.AddEmail(a.Id, keyValuePair.Value, value);
                        } else {
                            await _restClient.UpdateEmail(a.Id, index, emails[index].Type, value);
                        }
                    } else if (index >= 0) {
                        await _restClient.DeleteEmail(a.Id, index);
                        // Keeps later e-mail indices in step after a deletion, as for numbers.
                        emails = emails.Where((n, i) => i != index).ToArray();
                    }
                }

                return a;

            } catch (Exception e) {
                // Deleting a contact created during this call; any error from that cleanup is
                // swallowed so the original failure is the one reported.
                if (rollbackContactId != null) {
                    try {
                        await _restClient.DeleteContact(rollbackContactId);
                    } catch { }
                }

                // Service validation errors become one user-facing message: each entry's values
                // are joined with "; ", and each entry goes on its own line. Two entries therefore
                // give two lines.
                if (e is Device.CalneTo.Client.Exceptions.CalneToClientException x) {
                    if (x.Error.Messages?.ValidationException != null) {
                        throw new UserFriendlyException(
                            string.Join(Environment.NewLine,
                                x.Error.Messages.ValidationException
                                    .Select(s => string.Join("; ", s.Value))));
                    }
                }

                // Any other failure is rethrown unchanged, with its stack trace kept.
                throw;
            }
        }

        /// <summary>
        /// Deletes the contact remotely by the record's id.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord) {
            return _restClient.DeleteContact(addressBookRecord.Id);
        }

        /// <summary>
        /// Does nothing when LoadWithCredentials never ran.
        /// </summary>
        public void Dispose() {
            _restClient?.Dispose();
        }

        /// <summary>
        /// Searches by the free-text query when one is given, otherwise by the phone number's dial
        /// string. Paging happens locally after the full result arrives: Offset 20 and Count 10
        /// return results 20 to 29.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters sp) {
            var term = !sp.Query.IsNullOrEmpty() ? sp.Query : sp.TelephoneNumber.DialString;
            var res = await _restClient.SearchTerm(term);
            return res.Data.Contact
                .ToEnumerableWithNullCheck()
                .Skip(sp.Offset)
                .Take(sp.Count)
                .Select(s => CreateRecord(this, s))
                .ToArray();
        }

        /// <summary>
        /// Offers show and edit actions whose kind is ApplicationToPerform, so the host carries
        /// them out itself.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord) {
            return new[] {
                new AddinAction(addinRecord, "ShowRecord", AddinActionKind.ApplicationToPerform) {
                    DisplayText = "Show Contact",
                    ImageSet = null,
                },
                new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.ApplicationToPerform) {
                    DisplayText = "Edit Contact",
                    ImageSet = null,
                },
            };
        }

        /// <summary>
        /// Actions here are performed by the host, so calling this always throws.
        /// </summary>
        public Task DoAction(AddinAction addinAction) {
            throw new NotSupportedException("Application to perform!");
        }

    }

}
