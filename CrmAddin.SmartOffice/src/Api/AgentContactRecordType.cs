/*
 * Describes the SmartOffice "AgentContact" record type, labelled "Agent", by giving the base class
 * the name fields it may search and the maps between record properties and address book fields in
 * each direction.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class AgentContactRecordType : SmartOfficeRecordType
	{
		internal new static string SingularName { get { return "Agent"; } }
		/// <summary>
		/// The plural label is the singular plus "s", giving "Agents".
		/// </summary>
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		protected override string[] SearchableNameFields { get; } = { "FirstName", "MiddleName", "LastName" };

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
		{
			{ "ContactTitle",		AddressBookFieldDescriptor.Title },
			{ "FullName",			AddressBookFieldDescriptor.ContactName },
			{ "FirstName",			AddressBookFieldDescriptor.FirstName },
			{ "MiddleName",			SmartOfficeRecordType.MiddleName },
			{ "LastName",			AddressBookFieldDescriptor.LastName },
		};

		/// <summary>
		/// FullName has no entry in this reverse map, so ContactName is only ever read from a
		/// record, never mapped back to a property.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
		{
			{ AddressBookFieldDescriptor.Title,		"ContactTitle" },
			{ AddressBookFieldDescriptor.FirstName,	"FirstName" },
			{ SmartOfficeRecordType.MiddleName,		"MiddleName" },
			{ AddressBookFieldDescriptor.LastName,	"LastName" },
		};

		public AgentContactRecordType( ICrmAddin addin ) : base( addin, "AgentContact", SingularName )
		{
		}
	}
}
