/*
 * Describes the record type that the base class queries as "Hospital", labelled "Hospital
 * Contact", with first, middle and last names mapped in both directions.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class HospitalContactRecordType : SmartOfficeRecordType
	{
		/// <summary>
		/// The plural label becomes "Hospital Contacts".
		/// </summary>
		internal new static string SingularName { get { return "Hospital Contact"; } }
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		public override bool SupportsShowRecord { get { return false; } }
		/// <summary>
		/// With this false, the cache cursor reports every record of this type as Changed instead
		/// of comparing its CreatedDateTime with the last cache time.
		/// </summary>
		public override bool HasModifiedOnField { get { return false; } }

		/// <summary>
		/// As with doctors, the middle name is mapped but left out of name search.
		/// </summary>
		protected override string[] SearchableNameFields { get; } = { "FirstName", "LastName" };

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
		{
			{ "FirstName",			AddressBookFieldDescriptor.FirstName },
			{ "MiddleName",			SmartOfficeRecordType.MiddleName },
			{ "LastName",			AddressBookFieldDescriptor.LastName },
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
		{
			{ AddressBookFieldDescriptor.FirstName,		"FirstName" },
			{ SmartOfficeRecordType.MiddleName,			"MiddleName" },
			{ AddressBookFieldDescriptor.LastName,		"LastName" },
		};

		public HospitalContactRecordType( ICrmAddin addin ) : base( addin, "Hospital", SingularName )
		{
		}
	}
}
