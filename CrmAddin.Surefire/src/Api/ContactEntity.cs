/*
 * Holds one contact's fields and converts them to and from the host's address book record.
 * GetABFields maps each property onto a standard or cloned field descriptor. It adds the contact
 * type, full name and contact link only when the entity has an id. The record-based constructor
 * reads the same descriptors back. The three cloned descriptors give mobile, other phone and
 * contact link their own field names, separate from the standard phone and website fields they
 * copy.
 */
namespace CrmAddin.Surefire.Api
{
	using System;
	using System.Collections.Generic;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Extensions;

	public class ContactEntity : CrmEntity
	{
		public string title { get; set; }
		public string fullName { get; set; }
		public string firstName { get; set; }
		public string surname { get; set; }
		public string companyName { get; set; }
		public string contactType { get; set; }
		public string phone { get; set; }
		public string mobile { get; set; }
		public string otherPhone { get; set; }
		public string addressStreet { get; set; }
		public string area { get; set; }
		public string town { get; set; }
		public string country { get; set; }
		public string postcode { get; set; }
		public string email { get; set; }
		public string webAddress { get; set; }
		public Uri contactURL { get; set; }
		public string notes { get; set; }

		/// <summary>
		/// Parameterless constructor used by ContactEntityType when deserializing search results
		/// and when creating an empty entity; it sets no id.
		/// </summary>
		internal ContactEntity()
		{ }

		// Virtual phone fields for ABR
		internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

		/// <summary>
		/// Copy of the Phone descriptor under a new name, so otherPhone travels as its own field
		/// next to phone and mobile.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor OtherPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other Phone");

		/// <summary>
		/// Copy of the Website descriptor under a new name, so the record link is kept apart from
		/// webAddress; it is read back by the record constructor.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor ContactURL = AddressBookFieldDescriptor.Website.CloneWithNewName("Contact URL");

		public override IEnumerable<AddressBookField> GetABFields()
		{
			var fields = new List<AddressBookField>()
			{
				new AddressBookField(AddressBookFieldDescriptor.FirstName, this.firstName),
				new AddressBookField(AddressBookFieldDescriptor.LastName, this.surname),
				new AddressBookField(AddressBookFieldDescriptor.CompanyName, this.companyName),
				new AddressBookField(AddressBookFieldDescriptor.Phone, this.phone),
				new AddressBookField(ContactEntity.Mobile, this.mobile),
				new AddressBookField(ContactEntity.OtherPhone, this.otherPhone),
				new AddressBookField(AddressBookFieldDescriptor.Street, this.addressStreet),
				new AddressBookField(AddressBookFieldDescriptor.State, this.area),
				new AddressBookField(AddressBookFieldDescriptor.City, this.town),
				new AddressBookField(AddressBookFieldDescriptor.Country, this.country),
				new AddressBookField(AddressBookFieldDescriptor.PostalCode, this.postcode),					
				new AddressBookField(AddressBookFieldDescriptor.Email, this.email),
				new AddressBookField(AddressBookFieldDescriptor.Website, this.webAddress),				
				new AddressBookField(AddressBookFieldDescriptor.Notes, this.notes),
			};

			// The type, full name and link fields are added only when GetId gives a non-empty
			// string. Entities from ContactEntityType.Deserialize always have one; entities from
			// the parameterless constructor have none set here.
			if (!string.IsNullOrEmpty(this.GetId()))
			{
				fields.AddRange(new[]
				{
					new AddressBookField(AddressBookFieldDescriptor.ContactType, this.contactType),
					new AddressBookField(AddressBookFieldDescriptor.ContactName, this.fullName),
					new AddressBookField(ContactEntity.ContactURL, this.contactURL),
				});
			}

			return fields;
		}

		/// <summary>
		/// Creates a new ContactEntities from an ABR
		/// </summary>
		internal ContactEntity(AddressBookRecord record)
		{
			// The id is carried over unchanged, because SurefireAddin.GetPopUrl later parses it as
			// JSON to find the contact link.
			this.SetId(record.Id);
			this.fullName = record.GetValue<string>(AddressBookFieldDescriptor.ContactName);
			this.firstName = record.GetValue<string>(AddressBookFieldDescriptor.FirstName);
			this.surname = record.GetValue<string>(AddressBookFieldDescriptor.LastName);
			this.companyName = record.GetValue<string>(AddressBookFieldDescriptor.CompanyName);
			this.contactType = record.GetValue<string>(AddressBookFieldDescriptor.ContactType);
			this.phone = record.GetValue<string>(AddressBookFieldDescriptor.Phone);
			this.mobile = record.GetValue<string>(ContactEntity.Mobile);
			this.otherPhone = record.GetValue<string>(ContactEntity.OtherPhone);
			this.addressStreet = record.GetValue<string>(AddressBookFieldDescriptor.Street);
			this.area = record.GetValue<string>(AddressBookFieldDescriptor.State);
			this.town = record.GetValue<string>(AddressBookFieldDescriptor.City);
			this.country = record.GetValue<string>(AddressBookFieldDescriptor.Country);
			this.postcode = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
			this.email = record.GetValue<string>(AddressBookFieldDescriptor.Email);
			this.webAddress = record.GetValue<string>(AddressBookFieldDescriptor.Website);
			// The Uri constructor throws on a null or relative string, so a record without a
			// usable Contact URL value makes this constructor fail.
			this.contactURL = new Uri(record.GetValue<string>(ContactEntity.ContactURL));
			this.notes = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
		}
	}
}
