/*
 * Describes the SmartOffice "ServiceProvider" record type, labelled "Service Provider", which maps
 * and searches only the last name.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class ServiceProviderRecordType : SmartOfficeRecordType
    {
		internal new static string SingularName { get { return "Service Provider"; } }
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		/// <summary>
		/// Records of this type cannot be opened through show record and carry no modified-on
		/// field, so the cursor reports them all as Changed.
		/// </summary>
		public override bool SupportsShowRecord { get { return false; } }
		public override bool HasModifiedOnField { get { return false; } }

		/// <summary>
		/// LastName is the only searchable field and the only mapped field.
		/// </summary>
		protected override string[] SearchableNameFields { get; } = { "LastName" };
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
		{
			{ "LastName",			AddressBookFieldDescriptor.LastName },
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>() {
			{ AddressBookFieldDescriptor.LastName,		"LastName" },
		};

		public ServiceProviderRecordType(ICrmAddin addin) : base(addin, "ServiceProvider", SingularName)
		{

		}
	}
}
