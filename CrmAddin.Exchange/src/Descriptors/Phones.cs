/*
 * Defines eighteen read-only address-book field descriptors for phone-type contact fields. Each is
 * built once when the static class is first used and then shared by every caller. Each descriptor
 * gets an identifier made of the field name plus the suffix "@Exchange", the field type, a
 * well-known name and a readable label. Every descriptor uses FieldType.Phone. Only the well-known
 * name varies: three fax fields use Fax and the other fifteen use Phone.
 */
using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.Exchange.Descriptors
{
	/// <summary>
	/// The class is static and has no methods, so callers only read these fields. A descriptor
	/// cannot be reassigned, but any mutable state inside the object is shared process-wide.
	/// </summary>
	static class Phones
	{
		/// <summary>
		/// No ordering argument is passed, unlike the email descriptors.
		/// </summary>
		public static readonly AddressBookFieldDescriptor PrimaryPhone = new AddressBookFieldDescriptor(
			"PrimaryPhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Primary phone");

		/// <summary>
		/// Several descriptors share FieldWellKnownName.Phone, so code that looks a field up by
		/// well-known name alone cannot tell them apart. Only the identifier string is unique per
		/// field.
		/// </summary>
		public static readonly AddressBookFieldDescriptor MobilePhone = new AddressBookFieldDescriptor(
			"MobilePhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Mobile phone");

		public static readonly AddressBookFieldDescriptor BusinessPhone = new AddressBookFieldDescriptor(
			"BusinessPhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Business phone");

		public static readonly AddressBookFieldDescriptor HomePhone = new AddressBookFieldDescriptor(
			"HomePhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Home phone");

		/// <summary>
		/// The second business and home numbers have their own identifiers ending in "2", so they
		/// stay separate from BusinessPhone and HomePhone.
		/// </summary>
		public static readonly AddressBookFieldDescriptor BusinessPhone2 = new AddressBookFieldDescriptor(
			"BusinessPhone2@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Business phone 2");

		public static readonly AddressBookFieldDescriptor HomePhone2 = new AddressBookFieldDescriptor(
			"HomePhone2@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Home phone 2");

		/// <summary>
		/// The three fax fields use the Fax well-known name. Every other field here uses
		/// PhoneBusiness, including the mobile, home, pager and telex fields.
		/// </summary>
		public static readonly AddressBookFieldDescriptor BusinessFax = new AddressBookFieldDescriptor(
			"BusinessFax@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Fax,
			"Business fax");

		public static readonly AddressBookFieldDescriptor OtherTelephone = new AddressBookFieldDescriptor(
			"OtherTelephone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Other telephone");

		public static readonly AddressBookFieldDescriptor Callback = new AddressBookFieldDescriptor(
			"Callback@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Callback");

		public static readonly AddressBookFieldDescriptor CarPhone = new AddressBookFieldDescriptor(
			"CarPhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Car phone");

		public static readonly AddressBookFieldDescriptor CompanyMainPhone = new AddressBookFieldDescriptor(
			"CompanyMainPhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Company main phone");

		/// <summary>
		/// The field type stays Phone here while the well-known name is Fax. Code that separates
		/// fax from voice numbers must test the well-known name, not the type.
		/// </summary>
		public static readonly AddressBookFieldDescriptor HomeFax = new AddressBookFieldDescriptor(
			"HomeFax@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Fax,
			"Home fax");

		public static readonly AddressBookFieldDescriptor Isdn = new AddressBookFieldDescriptor(
			"Isdn@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"ISDN");

		public static readonly AddressBookFieldDescriptor OtherFax = new AddressBookFieldDescriptor(
			"OtherFax@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Fax,
			"Other fax");

		public static readonly AddressBookFieldDescriptor Pager = new AddressBookFieldDescriptor(
			"Pager@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Pager");

		public static readonly AddressBookFieldDescriptor RadioPhone = new AddressBookFieldDescriptor(
			"RadioPhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Radio phone");

		public static readonly AddressBookFieldDescriptor Telex = new AddressBookFieldDescriptor(
			"Telex@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"Telex");

		/// <summary>
		/// The label spells the acronym as "TTY TDD". The identifier uses the camel-cased form.
		/// </summary>
		public static readonly AddressBookFieldDescriptor TtyTddPhone = new AddressBookFieldDescriptor(
			"TtyTddPhone@Exchange",
			FieldType.Phone,
			FieldWellKnownName.Phone,
			"TTY TDD phone");

	}
}
