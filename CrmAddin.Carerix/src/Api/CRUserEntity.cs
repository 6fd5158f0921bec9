/*
 * Maps a CRM user to and from the add-in's generic address-book fields. GetABFields turns the
 * properties into a list of AddressBookField values, and the internal record constructor reads the
 * same descriptors back into properties. Four extra phone numbers travel under cloned Phone
 * descriptors. The visit number and suffix share one Building field: they are joined with a space
 * on the way out and split on the first space on the way back. Deleted and the two dates take no
 * part in this mapping.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;

namespace CrmAddin.Carerix.Api
{
	/// <summary>
	/// Builds on CrmEntity, whose GetId and SetId hold the id that decides which fields GetABFields
	/// emits.
	/// </summary>
	public class CRUserEntity : CrmEntity
	{
		/// <summary>
		/// Written together with VisitNumberSuffix into the single Building field, separated by one
		/// space.
		/// </summary>
		public string VisitNumber { get; set; }
		public string VisitNumberSuffix { get; set; }
		public string VisitStreet { get; set; }
		public string VisitCity { get; set; }
		/// <summary>
		/// The constructor reads this from State, but GetABFields emits it only when the entity has
		/// an id. ToVisitCountryNode and ToSourceNode work the same way.
		/// </summary>
		public string ToVisitProvinceNode { get; set; }
		public string VisitPostalCode { get; set; }
		public string ToVisitCountryNode { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string ToCompany { get; set; }
		public string ToSourceNode { get; set; }
		public string JobTitle { get; set; }
		public string InternalAddress { get; set; }
		public string BusinessOrPrivateEmailAddress { get; set; }
		public string UserInformation { get; set; }
		public string FaxNumber { get; set; }
		public string PhoneNumber { get; set; }
		public string MobileNumber { get; set; }
		public string PhoneNumberBusiness { get; set; }
		public string FaxNumberBusiness { get; set; }
		public string MobileNumberBusiness { get; set; }
		/// <summary>
		/// GetABFields writes this out as Picture only for entities with an id, and the record
		/// constructor never sets it.
		/// </summary>
		public string PhotoAttachmentId { get; set; }
		public bool Deleted { get; set; }
		public System.DateTimeOffset ModificationDate { get; set; }
		public System.DateTimeOffset CreationDate { get; set; }

		/// <summary>
		/// Returns the fields in a fixed order: seventeen fields always, followed by four more when
		/// GetId returns a non-empty id.
		/// </summary>
		public override IEnumerable<AddressBookField> GetABFields()
		{
			// string.Join treats null parts as empty. A number "12" with suffix "A" gives "12 A",
			// and two null parts give a Building of a single space.
			var record = new List<AddressBookField>
			{
				new AddressBookField(AddressBookFieldDescriptor.Building, string.Join(" ", VisitNumber, VisitNumberSuffix)),
				new AddressBookField(AddressBookFieldDescriptor.Street, VisitStreet),
				new AddressBookField(AddressBookFieldDescriptor.City, VisitCity),
				new AddressBookField(AddressBookFieldDescriptor.PostalCode, VisitPostalCode),
				new AddressBookField(AddressBookFieldDescriptor.FirstName, FirstName),
				new AddressBookField(AddressBookFieldDescriptor.LastName, LastName),
				new AddressBookField(AddressBookFieldDescriptor.JobTitle, JobTitle),
				new AddressBookField(AddressBookFieldDescriptor.Department, InternalAddress),
				new AddressBookField(AddressBookFieldDescriptor.Email, BusinessOrPrivateEmailAddress),
				new AddressBookField(AddressBookFieldDescriptor.Notes, UserInformation),
				new AddressBookField(AddressBookFieldDescriptor.Fax, FaxNumber),
				new AddressBookField(AddressBookFieldDescriptor.Phone, PhoneNumber),
				new AddressBookField(Mobile, MobileNumber),
				new AddressBookField(Business, PhoneNumberBusiness),
				new AddressBookField(Business_Fax, FaxNumberBusiness),
				new AddressBookField(Business_Mobile, MobileNumberBusiness),
				new AddressBookField(AddressBookFieldDescriptor.CompanyName, ToCompany)
			};
			// The province, country, source and photo fields are added only for records that
			// already have an id.
			if(!string.IsNullOrEmpty(GetId()))        // getting multiple values via set tag induces a much bigger API calls penalty than whatever extra time it takes to obtain a single value
			{
				record.AddRange(new[]
				{
					new AddressBookField(AddressBookFieldDescriptor.State, ToVisitProvinceNode),
					new AddressBookField(AddressBookFieldDescriptor.Country, ToVisitCountryNode),
					new AddressBookField(AddressBookFieldDescriptor.ContactType, ToSourceNode),
					new AddressBookField(AddressBookFieldDescriptor.Picture, PhotoAttachmentId),
				});
			}
			return record;
		}

		/// <summary>
		/// These descriptors copy the Phone descriptor under new names, so the extra numbers read
		/// and write separate address-book fields. GetABFields and the record constructor must use
		/// the same instances.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
		internal static readonly AddressBookFieldDescriptor Business = AddressBookFieldDescriptor.Phone.CloneWithNewName("Business");
		internal static readonly AddressBookFieldDescriptor Business_Fax = AddressBookFieldDescriptor.Phone.CloneWithNewName("Business Fax");
		internal static readonly AddressBookFieldDescriptor Business_Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Business Mobile");

		/// <summary>
		/// Leaves every string property null, Deleted false and both dates at their default.
		/// </summary>
		internal CRUserEntity()
		{
			// create empty
		}

		internal CRUserEntity(AddressBookRecord record) // create from abr
		{
			// Copying the id means a later GetABFields call on this entity also emits State,
			// Country, ContactType and Picture when the id is non-empty.
			SetId(record.Id);
			// The first space-separated part becomes the number and the rest the suffix. A null
			// Building is treated as empty.
			var visitAddress = (record.GetValue<string>(AddressBookFieldDescriptor.Building) ?? "").Split(new[] { ' ' }, 2);
			// For example, "12 bis B" splits into "12" and "bis B", and "12" gives number "12"
			// with an empty suffix. The single space written for two empty parts splits back into
			// two empty strings.
			VisitNumber = (visitAddress.Length > 0) ? visitAddress[0] : "";
			VisitNumberSuffix = (visitAddress.Length > 1) ? visitAddress[1] : "";
			VisitStreet = record.GetValue<string>(AddressBookFieldDescriptor.Street);
			VisitCity = record.GetValue<string>(AddressBookFieldDescriptor.City);
			ToVisitProvinceNode = record.GetValue<string>(AddressBookFieldDescriptor.State);
			VisitPostalCode = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
			ToVisitCountryNode = record.GetValue<string>(AddressBookFieldDescriptor.Country);
			FirstName = record.GetValue<string>(AddressBookFieldDescriptor.FirstName);
			LastName = record.GetValue<string>(AddressBookFieldDescriptor.LastName);
			ToCompany = record.GetValue<string>(AddressBookFieldDescriptor.CompanyName);
			ToSourceNode = record.GetValue<string>(AddressBookFieldDescriptor.ContactType);
			JobTitle = record.GetValue<string>(AddressBookFieldDescriptor.JobTitle);
			InternalAddress = record.GetValue<string>(AddressBookFieldDescriptor.Department);
			BusinessOrPrivateEmailAddress = record.GetValue<string>(AddressBookFieldDescriptor.Email);
			UserInformation = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
			FaxNumber = record.GetValue<string>(AddressBookFieldDescriptor.Fax);
			PhoneNumber = record.GetValue<string>(AddressBookFieldDescriptor.Phone);
			// Mobile and the three business numbers are looked up through the cloned descriptors
			// rather than Phone, so PhoneNumber above gets only the plain Phone value.
			MobileNumber = record.GetValue<string>(Mobile);
			PhoneNumberBusiness = record.GetValue<string>(Business);
			FaxNumberBusiness = record.GetValue<string>(Business_Fax);
			MobileNumberBusiness = record.GetValue<string>(Business_Mobile);
		}
	}
}
