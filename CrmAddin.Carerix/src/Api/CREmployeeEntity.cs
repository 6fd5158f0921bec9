/*
 * Holds a Carerix employee's contact details and converts them to and from address book fields.
 * GetABFields produces fields from the properties, and the AddressBookRecord constructor reads
 * them back through the same descriptors, including the four phone-based descriptors declared
 * here. Deleted and the two dates take part in neither mapping.
 */
using static CrmAddin.Carerix.Api.CxRestClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.AddressBook;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using Task = System.Threading.Tasks.Task;

namespace CrmAddin.Carerix.Api
{
    public class CREmployeeEntity : CrmEntity
    {
        /// <summary>
        /// Derived from the Phone descriptor under new names, so mobile and business numbers stay
        /// separate from the main phone. The same static instances are used when writing fields in
        /// GetABFields and when reading them in the record constructor.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor Business = AddressBookFieldDescriptor.Phone.CloneWithNewName("Business");
        internal static readonly AddressBookFieldDescriptor Business_Fax = AddressBookFieldDescriptor.Phone.CloneWithNewName("Business Fax");
        internal static readonly AddressBookFieldDescriptor Business_Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Business Mobile");

        public string HomeNumber { get; set; }
        public string HomeNumberSuffix { get; set; }
        public string HomeStreet { get; set; }
        public string HomeCity { get; set; }
        public string HomeProvince { get; set; }
        public string HomePostalCode { get; set; }
        public string HomeCountry { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Category { get; set; }
        public string JobTitle { get; set; }
        public string HomeEmailAddress { get; set; }
        public string Notes { get; set; }
        public string FaxNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string MobileNumber { get; set; }
        public string PhoneNumberBusiness { get; set; }
        public string FaxNumberBusiness { get; set; }
        public string MobileNumberBusiness { get; set; }
        /// <summary>
        /// Set from the record's Picture property, and exported under the Picture descriptor only
        /// when the entity has an id.
        /// </summary>
        public RawImage Photo { get; set; }

        /// <summary>
        /// Neither address book mapping reads or writes this or the two dates below.
        /// </summary>
        public bool Deleted { get; set; }
        public DateTimeOffset ModificationDate { get; set; }
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// Returns thirteen fields for every entity and six more only when GetId gives a non-empty
        /// id. A new entity without an id therefore exports no state, country, contact type, job
        /// title, email or picture.
        /// </summary>
        public override IEnumerable<AddressBookField> GetABFields()
        {
            // Building joins number and suffix with one space and treats null as empty: 12 and A
            // give 12 A, while 12 with an empty suffix gives 12 followed by a space.
            var fields = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.Building, string.Join(" ", new[] {HomeNumber, HomeNumberSuffix})),
                new AddressBookField(AddressBookFieldDescriptor.Street, HomeStreet),
                new AddressBookField(AddressBookFieldDescriptor.City, HomeCity),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, HomePostalCode),
                new AddressBookField(AddressBookFieldDescriptor.FirstName, FirstName),
                new AddressBookField(AddressBookFieldDescriptor.LastName, LastName),
                new AddressBookField(AddressBookFieldDescriptor.Notes, Notes),
                new AddressBookField(AddressBookFieldDescriptor.Fax, FaxNumber),
                new AddressBookField(AddressBookFieldDescriptor.Phone, PhoneNumber),
                new AddressBookField(Mobile, MobileNumber),
                new AddressBookField(Business, PhoneNumberBusiness),
                new AddressBookField(Business_Fax, FaxNumberBusiness),
                new AddressBookField(Business_Mobile, MobileNumberBusiness),
            };
            if (!string.IsNullOrEmpty(this.GetId())
            )
            {
                fields.AddRange(new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.State, HomeProvince),
                    new AddressBookField(AddressBookFieldDescriptor.Country, HomeCountry),
                    new AddressBookField(AddressBookFieldDescriptor.ContactType, Category),
                    new AddressBookField(AddressBookFieldDescriptor.JobTitle, JobTitle),
                    new AddressBookField(AddressBookFieldDescriptor.Email, HomeEmailAddress),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, Photo),
                });
            }

            return fields;
        }

        /// <summary>
        /// Leaves every property at its default: strings null, Deleted false, and both dates at the
        /// default DateTimeOffset.
        /// </summary>
        internal CREmployeeEntity()
        {
        }

        /// <summary>
        /// Copies the record's id first, then reads each property back from the descriptor
        /// GetABFields writes it to, splitting Building into number and suffix.
        /// </summary>
        internal CREmployeeEntity(AddressBookRecord record)
        {
            SetId(record.Id);
            // A missing Building value is read as empty. Everything after the first space is kept
            // as the suffix, so "12 A B" gives "12" and "A B".
            var buildingInfo = (record.GetValue<string>(AddressBookFieldDescriptor.Building) ?? "")
                .Split(new[] { ' ' }, 2);
            HomeNumber = buildingInfo.Length == 0 ? "" : buildingInfo[0];
            // With no space in the value, the suffix is empty text rather than null.
            HomeNumberSuffix = buildingInfo.Length > 1 ? buildingInfo[1] : ""; 
            HomeStreet = record.GetValue<string>(AddressBookFieldDescriptor.Street);
            HomeCity = record.GetValue<string>(AddressBookFieldDescriptor.City); 
            HomeProvince = record.GetValue<string>(AddressBookFieldDescriptor.State);  
            HomePostalCode = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode); 
            HomeCountry = record.GetValue<string>(AddressBookFieldDescriptor.Country); 
            FirstName = record.GetValue<string>(AddressBookFieldDescriptor.FirstName); 
            LastName = record.GetValue<string>(AddressBookFieldDescriptor.LastName); 
            Category = record.GetValue<string>(AddressBookFieldDescriptor.ContactType); 
            JobTitle = record.GetValue<string>(AddressBookFieldDescriptor.JobTitle); 
            HomeEmailAddress = record.GetValue<string>(AddressBookFieldDescriptor.Email); 
            Notes = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
            FaxNumber = record.GetValue<string>(AddressBookFieldDescriptor.Fax); 
            PhoneNumber = record.GetValue<string>(AddressBookFieldDescriptor.Phone);
            MobileNumber = record.GetValue<string>(Mobile); 
            PhoneNumberBusiness = record.GetValue<string>(Business);
            FaxNumberBusiness = record.GetValue<string>(Business_Fax); 
            MobileNumberBusiness = record.GetValue<string>(Business_Mobile);
            // The picture comes from the record's Picture property rather than from a GetValue
            // lookup.
            Photo = record.Picture;
        }
    }
}
