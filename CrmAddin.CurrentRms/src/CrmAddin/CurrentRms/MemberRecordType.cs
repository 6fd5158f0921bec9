/*
 * Converts Current RMS members to address book records and back, and turns search parameters into
 * a member query string. GetABFields reads a member and emits fields. CustomPhoneFields must be
 * assigned first, because it is iterated without a null check. Phone descriptors built for custom
 * fields carry the field's document layout name after a backtick in their id. MemberFromAbr uses
 * that backtick to route those values into the member's custom fields rather than its phone list.
 * A shared descriptor cache makes repeated calls with the same labels yield the same descriptor
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using CrmAddin.CurrentRms.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using static IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor;

namespace CrmAddin.CurrentRms
{
    internal class MemberRecordType : AddressBookRecordType
    {
        /// <summary>
        /// Keyed by "email-" plus the type name in the shared cache, so every email of type "Work"
        /// maps to one descriptor.
        /// </summary>
        internal AddressBookFieldDescriptor EmailAddressDescriptor(string typeName)
        {
            return _descriptors.GetOrAdd($"email-{typeName}", () => AddressBookFieldDescriptor.Email.ButWithName(typeName));
        }

        /// <summary>
        /// Keys and ids encode the custom field name. "Mobile" alone gives key "phone-Mobile" and
        /// id "phone-Mobile-{Phone.Id}". "Mobile" with custom field "mobile_2" gives key
        /// "phone-Mobile`mobile_2" and id "phone-Mobile`mobile_2-{Phone.Id}".
        /// </summary>
        internal AddressBookFieldDescriptor PhoneNumberDescriptor(string typeDisplayName, string customFieldName = null)
        {
            var key = "phone-" + typeDisplayName;
            if (customFieldName != null) key += '`' + customFieldName;
            return _descriptors.GetOrAdd(key, () => new AddressBookFieldDescriptor($"{key}-{AddressBookFieldDescriptor.Phone.Id}", FieldType.Text, FieldWellKnownName.Phone, typeDisplayName, AddressBookFieldDescriptor.Phone.Ordinal));
        }

        /// <summary>
        /// Must be set before GetABFields runs; a null array there throws.
        /// </summary>
        internal Api.CustomField[] CustomPhoneFields { get; set; }

        /// <summary>
        /// One cache for both email and phone descriptors. The "email-" and "phone-" key prefixes
        /// keep the two kinds apart.
        /// </summary>
        private Dictionary<string, AddressBookFieldDescriptor> _descriptors { get; } = new Dictionary<string, AddressBookFieldDescriptor>();

        public MemberRecordType(CurrentRmsAddin addin, bool canCreate) : base(addin, "members", "Member", canCreate) { }

        /// <summary>
        /// A null member yields a record with a null id and the blank field template from
        /// GetABFields.
        /// </summary>
        internal AddressBookRecord AbrFromMember(Api.Member member)
        {
            return new AddressBookRecord(
                this,
                member?.Id.ToString(CultureInfo.InvariantCulture),
                GetABFields(member).ToArray());
        }

        /// <summary>
        /// With a null member, the name, type, title, department, notes and website fields are
        /// null. Each custom phone field is present with a null value, and one empty Work email and
        /// one empty Work phone are added so a new record has slots to fill.
        /// </summary>
        internal IEnumerable<AddressBookField> GetABFields(Api.Member member)
        {
            var fields = new List<AddressBookField>()
            {
                new AddressBookField(NameDescriptor, member?.Name),
                new AddressBookField(ContactType, member?.MembershipType),
                new AddressBookField(JobTitle, member?.Membership?.Title),
                new AddressBookField(Department, member?.Membership?.Department),
                new AddressBookField(Notes, member?.Description),
                new AddressBookField(Website, member?.Links?.FirstOrDefault(l => l.LinkTypeName == "Website")?.Address),
            };

            // Only User members expose their login identity email, under the generic Email
            // descriptor.
            if (member?.MembershipType == "User")
            {
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Email, member?.Identity?.Email));
            }

            // A custom field missing from the member's custom_fields, or a missing custom_fields
            // object, gives a null value rather than an error.
            foreach (var customField in CustomPhoneFields)
            {
                var label = (string)member?.CustomFields?[customField.DocumentLayoutName];
                fields.Add(new AddressBookField(PhoneNumberDescriptor(customField.Name, customField.DocumentLayoutName), label));
            }

            if (member != null)
            {
                fields.AddRange(new[]
                {
                    new AddressBookField(Street, member?.PrimaryAddress?.Street),
                    new AddressBookField(City, member?.PrimaryAddress?.City),
                    new AddressBookField(State, member?.PrimaryAddress?.County),
                    new AddressBookField(PostalCode, member?.PrimaryAddress?.Postcode),
                    new AddressBookField(Country, member?.PrimaryAddress?.CountryName),
                    new AddressBookField(Picture, member?.Icon?.ThumbUrl)
                });

                // The company name is the first parent relation whose membership type is
                // Organisation, and only Contact members get one.
                if (member?.MembershipType == "Contact")
                {
                    var org = member?.ParentMembers?.FirstOrDefault(m => m.RelatableMembershipType == "Organisation");
                    fields.Add(new AddressBookField(CompanyName, org?.RelatableName));
                }

                var emails = member?.Emails;
                foreach (var email in emails ?? Enumerable.Empty<Api.Email>())
                {
                    fields.Add(new AddressBookField(EmailAddressDescriptor(email.EmailTypeName), email.Address));
                }

                var phones = member?.Phones;
                foreach (var phone in phones ?? Enumerable.Empty<Api.Phone>())
                {
                    fields.Add(new AddressBookField(PhoneNumberDescriptor(phone.PhoneTypeName), phone.Number));
                }
            }
            else
            {
                fields.AddRange(new[]
                {
                    new AddressBookField(EmailAddressDescriptor("Work"), null),
                    new AddressBookField(PhoneNumberDescriptor("Work"), null)
                });
            }

            return fields;
        }

        /// <summary>
        /// Throws for User or Venue types, for a blank name, and for an Organisation when no owner
        /// is configured. Otherwise it returns a member holding only the values present on the
        /// record.
        /// </summary>
        internal Api.Member MemberFromAbr(AddressBookRecord record)
        {
            var member = new Api.Member();

            // An id of 0 or one that won't parse leaves Id at 0. Member.Id ignores default values,
            // so no id is serialized for a new record.
            if (long.TryParse(record.Id, out var memberId) && memberId != 0) member.Id = memberId;

            // Case-insensitive match against MembershipTypes, so "organisation" becomes
            // "Organisation"; anything unrecognised or empty falls back to "Contact".
            if (Enum.TryParse(record.ContactType, true, out MembershipTypes membershipType))
                member.MembershipType = membershipType.ToString();
            else
                member.MembershipType = "Contact";

            if(member.MembershipType == "User" || member.MembershipType == "Venue") 
                throw new NotSupportedException($"{member.MembershipType} creation is not supported");
   
            member.Name = record.GetValue<string>(NameDescriptor);
            if(string.IsNullOrWhiteSpace(member.Name))
                throw new ArgumentException("Name is required");

            if (member.MembershipType == "Organisation")
            {
                // A configured owner of 0 counts as unset.
                var ownerId = ((CurrentRmsAddin)Addin).Settings.NewRecordOwner;
                if (ownerId == 0)
                    throw new InvalidOperationException("Cannot create an Organisation without a configured owner");

                member.Membership = new Membership()
                {
                    OwnedBy = ownerId,
                };
            }

            var jobTitle = record.GetValue<string>(JobTitle);
            var department = record.GetValue<string>(Department);
            // Membership is created only when a title or department exists, or reused if the
            // Organisation branch already made one.
            if(!string.IsNullOrEmpty(jobTitle) || !string.IsNullOrEmpty(department))
            {
                if (member.Membership == null) member.Membership = new Membership();
                member.Membership.Title = jobTitle;
                member.Membership.Department = department;
            }

            var notes = record.Notes;
            if (!string.IsNullOrEmpty(notes))
            {
                member.Description = notes;
            }

            // Each non-blank email field becomes an API email, with the descriptor's name sent as
            // its type name.
            var emails = record.GetFields(FieldWellKnownName.Email).Where(f => !string.IsNullOrWhiteSpace((string)f.Value)).ToArray();
            if (emails.Any())
            {
                member.Emails = emails.Select(f => new Api.Email() { Address = f.Value as string, EmailTypeName = f.Descriptor.Name }).ToArray();
            }

            // Ids without a backtick are ordinary phones; backticked ids belong to custom fields
            // and are handled below.
            var phones = record.GetFields(FieldWellKnownName.Phone).Where(pf => !pf.Descriptor.Id.Contains('`')
                && !string.IsNullOrEmpty((string)pf.Value)).ToArray();
            if (phones.Any())
            {
                member.Phones = phones.Select(pf => new Api.Phone() { Number = (string)pf.Value, PhoneTypeName = pf.Descriptor.Name }).ToArray();
            }

            var customProps = record.GetFields(FieldWellKnownName.Phone).Where(pf => pf.Descriptor.Id.Contains('`')
                && !string.IsNullOrEmpty((string)pf.Value)).ToArray();
            if (customProps.Any())
            {
                member.CustomFields = new JObject(customProps.Select(pf =>
                {
                    // For id "phone-Mobile`mobile_2-{Phone.Id}", start points just past the
                    // backtick and len runs to the next '-', giving the property name "mobile_2".
                    var start = pf.Descriptor.Id.IndexOf('`') + 1;
                    var len = pf.Descriptor.Id.IndexOf('-', start) - start;
                    return new JProperty(pf.Descriptor.Id.Substring(start, len), (string)pf.Value);
                }));
            }

            // A website is sent as a single link with a fixed TypeId; reads instead match links by
            // LinkTypeName.
            if (!string.IsNullOrWhiteSpace(record.Website))
            {
                member.Links = new Link[]
                {
                    new Link {Address = record.Website, TypeId = 5001}
                };
            }

            return member;
        }

        /// <summary>
        /// Each criterion present takes the next group index. Email and name alone give q[g][0] for
        /// the email group and q[g][1][name_cont], with no gaps for missing criteria.
        /// </summary>
        internal string BuildQuery(SearchParameters searchParameters)
        {
            var query = HttpUtility.ParseQueryString("");

            // Both helpers use Set, which replaces any value already stored under the key.
            void AppendTerm(string name, string value)
            {
                query.Set(name, value);
            }
            void AppendCombinator(string name, string value)
            {
                query.Set(name, value);
            }
            int idx = 0;

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                // The email group ORs two "cont" conditions: one over the member's email
                // addresses, one over the identity email.
                AppendCombinator($"q[g][{idx}][m]", "or");
                AppendTerm($"q[g][{idx}][c][0][a][0][name]", "emails_address");
                AppendTerm($"q[g][{idx}][c][0][p]", "cont");
                AppendTerm($"q[g][{idx}][c][0][v][0][value]", searchParameters.EmailAddress);
                AppendTerm($"q[g][{idx}][c][1][a][0][name]", "identity_email");
                AppendTerm($"q[g][{idx}][c][1][p]", "cont");
                AppendTerm($"q[g][{idx}][c][1][v][0][value]", searchParameters.EmailAddress);
                idx++;
            }

            if (searchParameters.TelephoneNumber != null)
            {
                var added = false;
                foreach (var value in
                    new[] { searchParameters.TelephoneNumber.DialString, searchParameters.TelephoneNumber.E164, searchParameters.TelephoneNumber.DisplayTel }
                        .Where(t => !string.IsNullOrEmpty(t)))
                {
                    // Add rather than Set, so each non-empty phone format becomes a repeated
                    // phones_number_in[] key. The index advances only if at least one was added.
                    query.Add($"q[g][{idx}][phones_number_in][]", value);
                    added = true;
                }

                if (added) idx++;
            }

            // Names are trimmed, blanks dropped and the rest joined by spaces into one name_cont
            // term; a null list yields nothing.
            var name = string.Join(" ",  searchParameters.Names?.Select(n => n?.Trim()).Where(n => !string.IsNullOrEmpty(n)) ?? Enumerable.Empty<string>());
            if (!string.IsNullOrEmpty(name))
            {
                AppendTerm($"q[g][{idx++}][name_cont]", name);
            }

            if (searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) ?? false)
            {
                // The place group ORs "cont" conditions on street, postcode and city, each using
                // the place text.
                AppendCombinator($"q[g][{idx}][m]", "or");
                foreach (var place in searchParameters.Places.Where(p => !string.IsNullOrWhiteSpace(p)))
                {
                    AppendTerm($"q[g][{idx}][c][0][a][0][name]", "primary_address_street");
                    AppendTerm($"q[g][{idx}][c][0][p]", "cont");
                    AppendTerm($"q[g][{idx}][c][0][v][0][value]", place);
                    AppendTerm($"q[g][{idx}][c][1][a][0][name]", "primary_address_postcode");
                    AppendTerm($"q[g][{idx}][c][1][p]", "cont");
                    AppendTerm($"q[g][{idx}][c][1][v][0][value]", place);
                    AppendTerm($"q[g][{idx}][c][2][a][0][name]", "primary_address_city");
                    AppendTerm($"q[g][{idx}][c][2][p]", "cont");
                    AppendTerm($"q[g][{idx}][c][2][v][0][value]", place);
                }
                idx++;
            }

            // Other words are joined the same way as names and matched against the description.
            var other = string.Join(" ", searchParameters.Others?.Select(w => w?.Trim()).Where(w => !string.IsNullOrEmpty(w)) ?? Enumerable.Empty<string>());
            if (!string.IsNullOrEmpty(other))
            {
                AppendTerm($"q[g][{idx++}][description_cont]", other);
            }

            return query.XamarinSafeQueryToString();
        }

        /// <summary>
        /// Shared by every instance: the contact-name descriptor relabelled "Name".
        /// </summary>
        internal static AddressBookFieldDescriptor NameDescriptor { get; } = AddressBookFieldDescriptor.ContactName.ButWithName("Name");
    }
}
