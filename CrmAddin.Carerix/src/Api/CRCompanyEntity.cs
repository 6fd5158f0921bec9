/*
 * Maps a Carerix company to a list of address book fields and builds one back from an address book
 * record. The Building field carries the visit number and suffix joined by a space, and Division
 * travels under its own renamed descriptor. GetABFields adds the id-dependent fields only after
 * SetId has given the entity an id, so the constructor sets the id first.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Carerix.Api
{
    /// <summary>
    /// A Carerix company record and its mapping to and from address book fields.
    /// </summary>
    public class CRCompanyEntity : CrmEntity
    {
        public string VisitNumber { get; set; }
        public string VisitNumberSuffix { get; set; }
        public string VisitStreet { get; set; }
        public string VisitCity { get; set; }
        public string ToVisitProvinceNode { get; set; }
        public string VisitPostalCode { get; set; }
        public string ToVisitCountryNode { get; set; }
        public string Name { get; set; }
        public string ToKindNode { get; set; }
        public string Division { get; set; }
        public string EmailAddress { get; set; }
        public string Notes { get; set; }
        public string FaxNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Written out as the Picture field, but the record constructor never reads it back, so an
        /// entity built from a record leaves it unset.
        /// </summary>
        public string PhotoAttachmentId { get; set; }
        /// <summary>
        /// Deleted and the two dates play no part in the field mapping in either direction; on an
        /// entity built from a record they keep their default values.
        /// </summary>
        public bool Deleted { get; set; }
        public DateTimeOffset ModificationDate { get; set; }
        public DateTimeOffset CreationDate { get; set; }

        public override IEnumerable<AddressBookField> GetABFields()
        {
            // The first eleven fields are always present, so the list has 11 entries for a record
            // without an id and 15 with one.
            var list = new List<AddressBookField>()
            {
                new AddressBookField(AddressBookFieldDescriptor.Building, string.Join(" ", VisitNumber, VisitNumberSuffix)),
                new AddressBookField(AddressBookFieldDescriptor.Street, VisitStreet),
                new AddressBookField(AddressBookFieldDescriptor.City, VisitCity),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, VisitPostalCode),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, Name),
                new AddressBookField(DivisionDescriptor, Division),
                new AddressBookField(AddressBookFieldDescriptor.Email, EmailAddress),
                new AddressBookField(AddressBookFieldDescriptor.Notes, Notes),
                new AddressBookField(AddressBookFieldDescriptor.Fax, FaxNumber),
                new AddressBookField(AddressBookFieldDescriptor.Phone, PhoneNumber),
                new AddressBookField(AddressBookFieldDescriptor.Website, Url)
            };
            // The node and photo fields are added only for records that have an id.
            if (!string.IsNullOrEmpty(GetId()))
            {
                // ContactType, State and Country carry the raw node values rather than display
                // text.
                list.AddRange(new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.ContactType, ToKindNode),
                    new AddressBookField(AddressBookFieldDescriptor.State, ToVisitProvinceNode),
                    new AddressBookField(AddressBookFieldDescriptor.Country, ToVisitCountryNode),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, PhotoAttachmentId)
                });
            }
            // The Building value is string.Join(" ", VisitNumber, VisitNumberSuffix), which treats
            // null as empty. For example, "12" and "b" give "12 b", while "12" with no suffix
            // gives "12 " with a trailing space.
            return list;
        }

        /// <summary>
        /// A Department field under the name "Division", so both directions map it by this one
        /// descriptor.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor DivisionDescriptor = AddressBookFieldDescriptor.Department.CloneWithNewName("Division");

        internal CRCompanyEntity() { }

        internal CRCompanyEntity(AddressBookRecord record)
        {
            // The id must be set here, because GetABFields checks it when deciding whether to emit
            // the node and photo fields.
            SetId(record.Id);
            // Splits Building at the first space: "12 b c" gives number "12" and suffix "b c". A
            // record with no Building value gives an empty number and suffix.
            var level1 = (record.GetValue<string>(AddressBookFieldDescriptor.Building) ?? "").Split(new[] { ' ' }, 2);
            // Split always returns at least one element, so level1[0] exists. The round trip
            // holds: "12 " splits back to number "12" and an empty suffix.
            VisitNumber = level1.Length > 0 ? level1[0] : "";
            // A Building value with no space yields a one-element array, so the suffix falls back
            // to an empty string.
            VisitNumberSuffix = level1.Length > 1 ? level1[1] : "";
            VisitStreet = record.GetValue<string>(AddressBookFieldDescriptor.Street);
            VisitCity = record.GetValue<string>(AddressBookFieldDescriptor.City);
            // State, country and contact type go back as the node values GetABFields put into
            // them.
            ToVisitProvinceNode = record.GetValue<string>(AddressBookFieldDescriptor.State);
            VisitPostalCode = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
            ToVisitCountryNode = record.GetValue<string>(AddressBookFieldDescriptor.Country);
            Name = record.GetValue<string>(AddressBookFieldDescriptor.CompanyName);
            ToKindNode = record.GetValue<string>(AddressBookFieldDescriptor.ContactType);
            // Reading through the same DivisionDescriptor that GetABFields writes with keeps the
            // Division value in step in both directions.
            Division = record.GetValue<string>(DivisionDescriptor);
            EmailAddress = record.GetValue<string>(AddressBookFieldDescriptor.Email);
            Notes = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
            FaxNumber = record.GetValue<string>(AddressBookFieldDescriptor.Fax);
            PhoneNumber = record.GetValue<string>(AddressBookFieldDescriptor.Phone);
            Url = record.GetValue<string>(AddressBookFieldDescriptor.Website);
        }
    }
}
