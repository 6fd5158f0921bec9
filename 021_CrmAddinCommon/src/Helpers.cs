using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Common
{
	public static class Helpers
	{
		/// <summary>
		/// Field groups used to look up descriptors in BuiltInDescriptors; every entry listed here
		/// has a matching key there.
		/// </summary>
		public static readonly FieldWellKnownName[] NameFwkns = new[]
		{
			FieldWellKnownName.NameTitle,
			FieldWellKnownName.NameFirstName,
			FieldWellKnownName.NameMiddleName,
			FieldWellKnownName.NameLastName,
			FieldWellKnownName.NameSuffix,
		};
		public static readonly FieldWellKnownName[] AddressFwkns = new[]
		{
			FieldWellKnownName.AddressBusinessStreet,
			FieldWellKnownName.AddressBusinessPoBox,
			FieldWellKnownName.AddressBusinessCity,
			FieldWellKnownName.AddressBusinessState,
			FieldWellKnownName.AddressBusinessPostalCode,
			FieldWellKnownName.AddressBusinessCountry,
		};
		public static readonly FieldWellKnownName[] OtherFwkns = new[]
		{
			FieldWellKnownName.AddressCallbackPhone,
			FieldWellKnownName.AddressCarPhone,
			FieldWellKnownName.AddressCompanyPhone,
			FieldWellKnownName.AddressHomePhone,
			FieldWellKnownName.AddressIsdnPhone,
			FieldWellKnownName.AddressMobilePhone,
			FieldWellKnownName.AddressOtherPhone,
			FieldWellKnownName.AddressPagerPhone,
			FieldWellKnownName.AddressPrimaryPhone,
			FieldWellKnownName.AddressRadioPhone,
		};

        /// <summary>
        /// Source of truth for most built-in fields on standard records.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<FieldWellKnownName, AddressBookFieldDescriptor> BuiltInDescriptors = 
            new System.Collections.Generic.Dictionary<FieldWellKnownName, AddressBookFieldDescriptor>
			{
				{
					FieldWellKnownName.NameTitle, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.NameTitle,
						fieldType: FieldType.String,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.NameFirstName, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.NameFirstName,
						fieldType: FieldType.String,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.NameMiddleName, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.NameMiddleName,
						fieldType: FieldType.String,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.NameLastName, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.NameLastName,
						fieldType: FieldType.String,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.NameSuffix, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.NameSuffix,
						fieldType: FieldType.String,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressBusinessStreet, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressBusinessStreet,
						fieldType: FieldType.String,
						maxLength: 256,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressBusinessPoBox, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressBusinessPoBox,
						fieldType: FieldType.String,
						maxLength: 256,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressBusinessCity, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressBusinessCity,
						fieldType: FieldType.String,
						maxLength: 256,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressBusinessState, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressBusinessState,
						fieldType: FieldType.String,
						maxLength: 128,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressBusinessPostalCode, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressBusinessPostalCode,
						fieldType: FieldType.String,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressBusinessCountry, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressBusinessCountry,
						fieldType: FieldType.String,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressCallbackPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressCallbackPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressCarPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressCarPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressCompanyPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressCompanyPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressHomePhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressHomePhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressIsdnPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressIsdnPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType:DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressMobilePhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressMobilePhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressOtherPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressOtherPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressPagerPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressPagerPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressPrimaryPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressPrimaryPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
				{
					FieldWellKnownName.AddressRadioPhone, new AddressBookFieldDescriptor(
						wellKnownName: FieldWellKnownName.AddressRadioPhone,
						fieldType: FieldType.Phone,
						maxLength: 64,
						displayType: DisplayType.Normal)
				},
			};

		/// <summary>
		/// Strips everything but digits. Example: "+1 (555) 010-2030" gives "15550102030", or
		/// "+15550102030" when allowLeadingPlus is true. Null or empty input returns an empty
		/// string.
		/// </summary>
		public static string UnformatTel(this string formattedTel, bool allowLeadingPlus = false)
		{
			if (string.IsNullOrEmpty(formattedTel)) { return string.Empty; }

			// A plus is kept only when it is the very first character; later plus signs are
			// dropped with the other non-digits.
			int at = (formattedTel[0] == '+') && allowLeadingPlus ? 1 : 0;
			return new string(formattedTel.Substring(at).Where(ch => char.IsDigit(ch)).ToArray());
		}
	}
}
