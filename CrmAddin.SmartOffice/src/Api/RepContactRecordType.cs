/*
 * Describes the SmartOffice "RepContact" record type, labelled "Rep", with first, middle and last
 * names mapped in both directions and all three searchable.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class RepContactRecordType : SmartOfficeRecordType
	{
		internal new static string SingularName { get { return "Rep"; } }
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		/// <summary>
		/// With this false, the cache cursor reports every rep record as Changed rather than
		/// deciding between Added and Changed from its creation time.
		/// </summary>
		public override bool HasModifiedOnField { get { return false; } }

		protected override string[] SearchableNameFields { get; } = { "FirstName", "MiddleName", "LastName" };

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

		public RepContactRecordType( ICrmAddin addin ) : base( addin, "RepContact", SingularName )
		{
		}
	}
}
