/*
 * Declares three Exchange email field descriptors, each pairing an identifier and label with the
 * email field type and taking the next number from the shared counter
 * AddressBookFieldDescriptor.PhonePlusFields.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Exchange.Descriptors
{
	static class Emails
	{
		/// <summary>
		/// Static initializers run in textual order, so Email1, Email2 and Email3 take consecutive
		/// counter values; reordering these fields reorders their numbers.
		/// </summary>
		public static readonly AddressBookFieldDescriptor Email1 = new AddressBookFieldDescriptor(
			"Email1@Exchange",
			FieldType.Email,
			FieldWellKnownName.Email,
			"Email",
			++AddressBookFieldDescriptor.PhonePlusFields);

		public static readonly AddressBookFieldDescriptor Email2 = new AddressBookFieldDescriptor(
			"Email2@Exchange",
			FieldType.Email,
			FieldWellKnownName.Email,
			"Email 2",
			++AddressBookFieldDescriptor.PhonePlusFields);

		public static readonly AddressBookFieldDescriptor Email3 = new AddressBookFieldDescriptor(
			"Email3@Exchange",
			FieldType.Email,
			FieldWellKnownName.Email,
			"Email 3",
			++AddressBookFieldDescriptor.PhonePlusFields);



	}
}
