/*
 * Shared field tables and a phone-number helper for CRM records. The three arrays group well-known
 * field names into name, address and other fields, and BuiltInDescriptors maps each well-known
 * name to its standard descriptor. UnformatTel reduces a formatted phone number to its digits.
 */
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Common
{
	public static class Helpers
	{
		public static readonly FieldWellKnownName[] NameFwkns = new[]
		{
			FieldWellKnownName.Title,
			FieldWellKnownName.FirstName,
			FieldWellKnownName.ContactName,
			FieldWellKnownName.LastName,
			FieldWellKnownName.CompanyName,
		};
		public static readonly FieldWellKnownName[] AddressFwkns = new[]
		{
			FieldWellKnownName.Street,
			FieldWellKnownName.Address,
			FieldWellKnownName.City,
			FieldWellKnownName.State,
			FieldWellKnownName.PostalCode,
			FieldWellKnownName.Country,
		};
		public static readonly FieldWellKnownName[] OtherFwkns = new[]
		{
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
			FieldWellKnownName.Phone,
		};

        /// <summary>
        /// Source of truth for most built-in fields on standard records.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<FieldWellKnownName, AddressBookFieldDescriptor> BuiltInDescriptors = 
            new[]
            {
                AddressBookFieldDescriptor.Picture, AddressBookFieldDescriptor.Title, AddressBookFieldDescriptor.ContactName,
                AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName, AddressBookFieldDescriptor.CompanyName,
                AddressBookFieldDescriptor.Department, AddressBookFieldDescriptor.JobTitle, AddressBookFieldDescriptor.ContactType,
                AddressBookFieldDescriptor.Phone, AddressBookFieldDescriptor.Fax, AddressBookFieldDescriptor.Email,
                AddressBookFieldDescriptor.Building, AddressBookFieldDescriptor.Street, AddressBookFieldDescriptor.Address,
                AddressBookFieldDescriptor.City, AddressBookFieldDescriptor.County, AddressBookFieldDescriptor.State,
                AddressBookFieldDescriptor.PostalCode, AddressBookFieldDescriptor.Country, AddressBookFieldDescriptor.Website,
                AddressBookFieldDescriptor.Notes
            }.ToDictionary(d => d.WellKnownName);

		/// <summary>
		/// Keeps only digits, plus a leading plus when allowLeadingPlus is set; for example "+1
		/// (555) 010-9999" gives "+15550109999" with the flag and "15550109999" without it.
		/// </summary>
		public static string UnformatTel(this string formattedTel, bool allowLeadingPlus = false)
		{
			// Null and empty input both give an empty string instead of throwing.
			if (string.IsNullOrEmpty(formattedTel)) { return string.Empty; }

			// A plus anywhere but the first character is dropped by the digit filter, as is a
			// leading plus when the flag is off.
			int at = (formattedTel[0] == '+') && allowLeadingPlus ? 1 : 0;
			return (at == 1 ? "+" : string.Empty) + new string(formattedTel.Substring(at).Where(ch => char.IsDigit(ch)).ToArray());
		}
	}
}
