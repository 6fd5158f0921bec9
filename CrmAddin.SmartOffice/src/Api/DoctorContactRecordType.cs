/*
 * Describes the SmartOffice "DoctorContact" record type, labelled "Doctor", with first, middle and
 * last names mapped in both directions between record properties and address book fields.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class DoctorContactRecordType : SmartOfficeRecordType
	{
		internal new static string SingularName { get { return "Doctor"; } }
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		/// <summary>
		/// Returning false marks doctor records as not openable through the show record feature.
		/// </summary>
		public override bool SupportsShowRecord { get { return false; } }

		/// <summary>
		/// The middle name is mapped but not searchable; only first and last names are used for
		/// name search.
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

		public DoctorContactRecordType( ICrmAddin addin ) : base( addin, "DoctorContact", SingularName )
		{
		}
	}
}
