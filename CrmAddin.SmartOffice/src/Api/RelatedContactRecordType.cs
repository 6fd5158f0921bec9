/*
 * Describes the SmartOffice "RelatedContact" record type, labelled "Related Contact", with title
 * and name parts mapped in both directions.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class RelatedContactRecordType : SmartOfficeRecordType
    {
		internal new static string SingularName { get { return "Related Contact"; } }
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		/// <summary>
		/// With this false, the cache cursor marks each record of this type as Changed and never as
		/// Added.
		/// </summary>
		public override bool HasModifiedOnField { get { return false; } }

		protected override string[] SearchableNameFields { get; } = { "FirstName", "MiddleName", "LastName" };

		/// <summary>
		/// Unlike the account Contact type, there is no FullName entry here, so no combined contact
		/// name is read from these records.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
		{
			{ "Title",			AddressBookFieldDescriptor.Title },
			{ "FirstName",		AddressBookFieldDescriptor.FirstName },
			{ "MiddleName",		SmartOfficeRecordType.MiddleName },
			{ "LastName",		AddressBookFieldDescriptor.LastName },
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
		{
			{ AddressBookFieldDescriptor.Title,		"Title" },
			{ AddressBookFieldDescriptor.FirstName,	"FirstName" },
			{ SmartOfficeRecordType.MiddleName,		"MiddleName" },
			{ AddressBookFieldDescriptor.LastName,	"LastName" },
		};

		public RelatedContactRecordType( ICrmAddin addin ) : base( addin, "RelatedContact", SingularName )
		{
		}
	}
}
