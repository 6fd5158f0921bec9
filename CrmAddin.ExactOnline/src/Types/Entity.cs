/*
 * Maps accounts and contacts between the REST API's JSON shape and the add-in's address book
 * records. Each class reads an AddressBookRecord in its constructor to build a record for sending,
 * and GetABFields turns a record received from the API back into address book fields. Pictures
 * pass through ExactRestClient's Base64 helpers in both directions. Combined values such as the
 * account type, building number and full name are split on the way in and rebuilt on the way out
 * so that the two directions match. The parameterless constructors pass null, which leaves every
 * property unset, as JSON deserialization and Sync's throwaway instance need.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
// ReSharper disable BadIndent

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Account : Entity
    {
        /// <summary>
        /// Descriptors for the second and third address lines, built once for the constructor's
        /// lookups.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street2Abfd = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        internal static readonly AddressBookFieldDescriptor Street3Abfd = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 3");

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string BusinessType { get; set; }
        public string City { get; set; }
        public string CountryName { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public int IsAccountant { get; set; }
        public int IsAgency { get; set; }
        public int IsCompetitor { get; set; }
        public bool IsReseller { get; set; }
        public bool IsSupplier { get; set; }
        public string Logo { get; set; }    // This is an odata binary kind of thing
        public string Name { get; set; }
        public string Phone { get; set; }
        public string PhoneExtension { get; set; }
        public string Postcode { get; set; }
        public string Remarks { get; set; }
        public string StateName { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public string Website { get; set; }

        /// <summary>
        /// Returns the first flag that is set, in the order accountant, agency, competitor,
        /// reseller; if none is set it returns null. For example, IsAgency 1 together with
        /// IsReseller true gives Agency.
        /// </summary>
        private string GetAccountType()
        {
            return
                IsAccountant > 0 ? "Accountant"
              : IsAgency != 0 ? "Agency"
              : IsCompetitor != 0 ? "Competitor"
              : IsReseller ? "Reseller"
              : (string)null;
        }
        /// <summary>
        /// Clears all four type flags, then sets at most one of them from ContactType. A Type.Id of
        /// Suppliers marks a supplier and leaves Status as it is, while any other Id sets Status to
        /// its first letter in upper case, so customers gives C. ContactType is matched without
        /// regard to case, so reseller sets IsReseller, and an unknown value leaves all flags
        /// clear.
        /// </summary>
        private void SetAccountTypeFields(AddressBookRecord abr)
        {
            var type = abr.ContactType;
            IsAccountant = 0;
            IsAgency = 0;
            IsCompetitor = 0;
            IsReseller = false;
            if ("Suppliers" == abr.Type.Id)
            {
                IsSupplier = true;
            }
            else
            {
                IsSupplier = false;
                Status = abr.Type.Id.Substring(0, 1).ToUpperInvariant();
            }
            if (string.IsNullOrEmpty(type))
            {
                return;
            }
            switch (type.ToUpperInvariant())
            {
                case "ACCOUNTANT":
                    // GetAccountType tests this flag with > 0, so the value 2 reads back as
                    // Accountant.
                    IsAccountant = 2;
                    break;
                case "AGENCY":
                    IsAgency = 1;
                    break;
                case "COMPETITOR":
                    IsCompetitor = 1;
                    break;
                case "RESELLER":
                    IsReseller = true;
                    break;
            }
        }
        /// <summary>
        /// Builds one field per mapped property. The picture is decoded from the Base64 Logo, and
        /// address lines two and three use renamed copies of the Street descriptor.
        /// </summary>
        internal override AddressBookField[] GetABFields()
        {
            return new[]
            {
                new AddressBookField(AddressBookFieldDescriptor.City,        City               ),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, Name               ),
                new AddressBookField(AddressBookFieldDescriptor.ContactType, GetAccountType()   ),
                new AddressBookField(AddressBookFieldDescriptor.Country,     CountryName        ),
                new AddressBookField(AddressBookFieldDescriptor.Email,       Email              ),
                new AddressBookField(AddressBookFieldDescriptor.Notes,       Remarks            ),
                new AddressBookField(AddressBookFieldDescriptor.Phone,       Phone              ),
                new AddressBookField(AddressBookFieldDescriptor.Picture,     ExactRestClient.RawImageFromODataBinary(Logo)      ),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode,  Postcode           ),
                new AddressBookField(AddressBookFieldDescriptor.State,       StateName          ),
                new AddressBookField(AddressBookFieldDescriptor.Street,      AddressLine1       ),
                new AddressBookField(AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2"), AddressLine2),
                new AddressBookField(AddressBookFieldDescriptor.Street.CloneWithNewName("Street 3"), AddressLine3),
                new AddressBookField(AddressBookFieldDescriptor.Website,     Website            ),
            };
        }

        /// <summary>
        /// Leaves every property at its default, which JSON deserialization and the new()
        /// constraint on Sync&lt;T&gt; need.
        /// </summary>
        public Account() : this(null)
        {
        }
        /// <summary>
        /// A null record gives an empty account; otherwise ID is copied even when it is null.
        /// </summary>
        internal Account(AddressBookRecord abr)
        {
            if (abr == null)
            {
                return;
            }
            City          = abr.City;
            Name          = abr.CompanyName;
            // Sets the type flags, IsSupplier and possibly Status from the record's ContactType
            // and Type.Id.
            SetAccountTypeFields(abr);
            CountryName   = abr.Country;
            Email         = abr.Email;
            ID            = abr.Id;
            Remarks       = abr.Notes;
            Logo          = ExactRestClient.ODataBinaryFromRawImage(abr.Picture);
            Postcode      = abr.PostalCode;
            StateName     = abr.State;
            AddressLine1  = abr.Street;
            AddressLine2  = abr.GetValue<string>(Street2Abfd);
            AddressLine3  = abr.GetValue<string>(Street3Abfd);
            Website       = abr.Website;
            // Phone is read through its descriptor with GetValue rather than a direct record
            // property.
            Phone         = abr.GetValue<string>(AddressBookFieldDescriptor.Phone);
        }
    }

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Contact : Entity
    {
        internal static readonly AddressBookFieldDescriptor MobileAbfd = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor Street2Abfd = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        /// <summary>
        /// Custom text field that carries the linked account's GUID between the contact and the
        /// address book record.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor AccountAbfd = new AddressBookFieldDescriptor("Account", FieldType.Text, FieldWellKnownName.Custom, "Account");
        /// <summary>
        /// Separator used to split full names and building numbers.
        /// </summary>
        internal static readonly char[] _space = { ' ' };

        public string Account { get; set; }                 // This is the GUID of the account this contact is associated with
        public string AccountName { get; set; }
        public string AddressStreet { get; set; }
        public string AddressStreetNumber { get; set; }
        public string AddressStreetNumberSuffix { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string JobTitleDescription { get; set; }
        public string Mobile { get; set; }
        public string Notes { get; set; }
        public string Phone { get; set; }
        public string Picture { get; set; }                 // This looks like a Base64 binary
        public string PictureThumbnailUrl { get; set; }
        public string Postcode { get; set; }
        public string State { get; set; }

        /// <summary>
        /// Building joins the street number and suffix with a space, so 12 and B give 12 B, which
        /// the constructor splits back. The account link field is added only when the contact has
        /// an ID.
        /// </summary>
        internal override AddressBookField[] GetABFields()
        {
            var ab = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.City,        City                        ),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, AccountName                 ),
                new AddressBookField(AddressBookFieldDescriptor.Country,     Country                     ),
                new AddressBookField(AddressBookFieldDescriptor.Email,       Email                       ),
                new AddressBookField(AddressBookFieldDescriptor.Notes,       Notes                       ),
                new AddressBookField(AddressBookFieldDescriptor.Phone,       Phone                       ),
                new AddressBookField(MobileAbfd,                             Mobile                      ),
                new AddressBookField(AddressBookFieldDescriptor.Picture,     ExactRestClient.RawImageFromODataBinary(Picture)),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode,  Postcode                    ),
                new AddressBookField(AddressBookFieldDescriptor.State,       State                       ),
                new AddressBookField(AddressBookFieldDescriptor.Building,    $"{AddressStreetNumber} {AddressStreetNumberSuffix}".NullIfEmpty()),
                new AddressBookField(AddressBookFieldDescriptor.Street,      AddressStreet               ),
                new AddressBookField(Street2Abfd,                            AddressLine2                ),
                new AddressBookField(AddressBookFieldDescriptor.ContactName, FullName                    ),
                new AddressBookField(AddressBookFieldDescriptor.JobTitle,    JobTitleDescription         ),
            };
            if (ID != null)
            {
                ab.Add(new AddressBookField(AccountAbfd, Account));
            }
            return ab.ToArray();
        }

        public Contact() : this(null)
        {
        }
        internal Contact(AddressBookRecord abr)
        {
            if (abr == null)
            {
                return;
            }
            City = abr.City;
            AccountName = abr.CompanyName;
            FullName = abr.ContactName;
            // A full name of A B C gives FirstName A and LastName B C; a name without a space sets
            // only FirstName.
            var names = FullName?.Split(_space, 2);  // Sets max to 2 - the first name, and the rest
            if (names != null && names.Length > 0)
            {
                FirstName = names[0];
                if (names.Length > 1)
                {
                    LastName = names[1];
                }
            }
            Country = abr.Country;
            Email = abr.Email;
            if (abr.Id != null)
            {
                ID = abr.Id;    // Only update if this is not a record-create.
            }
            // Takes the account GUID from the custom field that GetABFields writes for contacts
            // that have an ID.
            Account = abr.GetValue<string>(AccountAbfd);
            Notes = abr.Notes;
            Picture = ExactRestClient.ODataBinaryFromRawImage(abr.Picture);
            Postcode = abr.PostalCode;
            State = abr.State;
            AddressStreet = abr.Street;
            // Reverses the Building join, so 12 B gives number 12 and suffix B; a value with no
            // space fills only the number.
            var athArray = abr.GetValue<string>(AddressBookFieldDescriptor.Building)?.Split(_space, 2);
            if (athArray != null && athArray.Length > 0)
            {
                AddressStreetNumber = athArray[0];
                if (athArray.Length > 1)
                {
                    AddressStreetNumberSuffix = athArray[1];
                }
            }
            // Phone, mobile, second street line and job title are all read through descriptors,
            // the mobile and street ones being renamed copies.
            Phone = abr.GetValue<string>(AddressBookFieldDescriptor.Phone);
            Mobile = abr.GetValue<string>(MobileAbfd);
            AddressLine2 = abr.GetValue<string>(Street2Abfd);
            JobTitleDescription = abr.GetValue<string>(AddressBookFieldDescriptor.JobTitle);
        }
    }
}
