/*
 * Maps Clio contacts in both directions. On reading, Json.NET fills ContactEntity from a
 * snake_case response, and GetABFields flattens it into address-book fields; a Person fills the
 * name slots differently from a company. On writing, the AddressBookRecord constructor builds an
 * entity holding only the values a create request needs, and null properties are left out when it
 * is serialized. The small nested types mirror the address, email, company, phone and avatar
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using static System.Linq.Enumerable;

namespace CrmAddin.Clio.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ContactEntity : CrmEntity
    {
        /// <summary>
        /// Fields requested when reading contacts; braces select sub-fields of nested objects,
        /// matching the properties that GetABFields reads.
        /// </summary>
        internal static string FieldList { get; } = "id,type,name,company{name},primary_address{city},primary_email_address,phone_numbers{name,number}";
        /// <summary>
        /// Setter-only so that Json.NET stores the numeric id through SetId as an invariant-culture
        /// string; having no getter, it is not serialized back out.
        /// </summary>
        public long? Id { set { SetId(value?.ToString(CultureInfo.InvariantCulture)); } }
        public Address PrimaryAddress { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Company Company { get; set; } // Person only
        public string PrimaryEmailAddress { get; set; }
        public IReadOnlyList<EmailAddress> EmailAddresses { get; set; }
        public IReadOnlyList<Address> Addresses { get; set; }
        public IReadOnlyList<PhoneNumber> PhoneNumbers { get; set; }
        public AvatarObject Avatar { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Static cache of phone descriptors keyed by phone name, shared by all instances so that
        /// each name maps to one descriptor object.
        /// </summary>
        static readonly Dictionary<string, AddressBookFieldDescriptor> _phoneFieldDescriptors = new Dictionary<string, AddressBookFieldDescriptor>();
        public override IEnumerable<AddressBookField> GetABFields()
        {
            var ret = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.City, PrimaryAddress?.City),
                new AddressBookField(AddressBookFieldDescriptor.Email, PrimaryEmailAddress),
            };
            // A Person gets both a contact name and a company name; any other type puts its Name
            // into the company slot.
            if (nameof(CrmAddressBookRecordType.Person) == Type)
                ret.AddRange(new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.ContactName, Name),
                    new AddressBookField(AddressBookFieldDescriptor.CompanyName, Company?.Name),
                });
            else
                ret.Add(new AddressBookField(AddressBookFieldDescriptor.CompanyName, Name));
            // An existing contact exposes its avatar. A contact with no id instead has
            // PhoneNumbers replaced by seven empty named slots, so every phone kind appears as a
            // field to fill.
            if (!string.IsNullOrEmpty(GetId()))
                ret.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, Avatar?.Url));
            else
                PhoneNumbers = new[]
                {
                    "Work", "Home", "Mobile", "Fax", "Pager", "Skype", "Other"
                }.
                    Select(n => new PhoneNumber {Name = n}).ToList();
            // Each phone becomes a field whose descriptor is the phone descriptor renamed, e.g.
            // "Mobile"; a null PhoneNumbers adds nothing.
            ret.AddRange(PhoneNumbers?.Select(pn => new AddressBookField(
                _phoneFieldDescriptors.GetOrAdd(pn.Name, () => AddressBookFieldDescriptor.Phone.ButWithName(pn.Name)),
                pn.Number)) ?? new AddressBookField[0]);
            return ret;
        }
        internal ContactEntity()
        {
        }
        /// <summary>
        /// Throws ArgumentException when a person has no name or a company has a null name, and
        /// NotSupportedException for any other type.
        /// </summary>
        internal ContactEntity(AddressBookRecord record)
        {
            SetId(record.Id);
            Type = record.Type.Id;
            if (nameof(CrmAddressBookRecordType.Person) == record.Type.Id)
            {
                // Splits on the first space only: "Ann Marie Lee" gives first name "Ann" and last
                // name "Marie Lee". A single word such as "Lee" sets only the last name, and blank
                // parts are dropped first.
                string[] names = (record.GetValue<string>(AddressBookFieldDescriptor.ContactName) ?? "").Split(new[] {' '}, 2).Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
                if (!names.Any())
                    throw new ArgumentException("A first or last name is required.", nameof(record));
                if (1 < names.Length)
                    FirstName = names[0];
                LastName = names.Last();
                if (!string.IsNullOrWhiteSpace(record.CompanyName))
                    Company = new Company {Name = record.CompanyName};
            }
            else if (nameof(CrmAddressBookRecordType.Company) == record.Type.Id)
                Name = record.CompanyName ?? throw new ArgumentException("Company name is required.");
            else
                throw new NotSupportedException("Cannot create records of type: " + record.Type.Id);
            // City and email are sent only when non-blank, as the address and the default email of
            // the new contact.
            if (!string.IsNullOrWhiteSpace(record.City))
                Addresses = new[] {new Address {City = record.City}};
            if (!string.IsNullOrWhiteSpace(record.Email))
                EmailAddresses = new[] {new EmailAddress {Address = record.Email, DefaultEmail = true}};
            // Only phone fields holding a non-blank string are kept, and each is named after its
            // descriptor.
            PhoneNumbers = record.GetFields(FieldWellKnownName.Phone)
                .Where(f => !string.IsNullOrWhiteSpace(f.Value as string)).Select(f => new PhoneNumber {Name = f.Descriptor.Name, Number = f.Value as string}).ToList();
            if (record.Picture!=null)
            {
                var encoded = Convert.ToBase64String(record.Picture.Buffer);
                // The limit applies to the base64 text, not the bytes: 1,500,000 bytes encode to
                // 2,000,000 characters and are refused.
                if (2_000_000 <= encoded.Length)
                    throw new ArgumentException($"Image is too large (encoded length = {encoded.Length}) to be used as avatar.");
                // The MIME type must end exactly with "/jpg", "/gif" or "/png", compared
                // case-sensitively, e.g. "image/png".
                if (!new []{ "jpg", "gif", "png"}.Any(extn => record.Picture.MimeType.EndsWith("/" + extn, StringComparison.Ordinal)))
                    throw new ArgumentException("Image type ("+record.Picture.MimeType+") is not supported.");
                Avatar = new AvatarObject
                {
                    Image = encoded,
                };
            }
        }
    }
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Address
    {
        public string City { get; set; }
    }
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class EmailAddress
    {
        public string Address { get; set; }
        public bool DefaultEmail { get; set; }
    }
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Company
    {
        public string Name { get; set; }
        public long? Id { get; set; }
    }
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class PhoneNumber
    {
        public string Name { get; set; }
        public string Number { get; set; }
    }
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class AvatarObject
    {
        public string Url { get; set; }
        public string Image { get; set; } // base64 encoded
    }
}
