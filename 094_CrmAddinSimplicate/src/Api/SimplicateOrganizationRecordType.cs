using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
	internal class SimplicateOrganizationRecordType : SimplicateRecordType
	{
		internal static string SingularName => "Organization";
		internal static string PluralName => SingularName + "s";

		private static readonly string[] ExtraFields =
		{
			"relation_type.id"
		};

		/// <summary>
		/// relation_type.id is added to the base select fields for organization requests.
		/// </summary>
		internal override IEnumerable<string> Fields => base.Fields.Concat(ExtraFields);
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }
	}
}
