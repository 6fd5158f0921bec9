/*
 * Describes the hrm/employee record type. It adds person_id to the base field list, maps employee
 * properties onto address book fields, and builds each record's id string as compact JSON of a
 * SimplicateId. Keeping person_id lets person records that belong to an employee be recognised and
 * skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
	internal class SimplicateEmployeeRecordType : SimplicateRecordType
	{
		internal static string SingularName => "Employee";
		internal static string PluralName => SingularName + "s";

		public SimplicateEmployeeRecordType(SimplicateAddin addin, RelatedDataRecordType[] related) : base(addin, "hrm", "employee", SingularName, false, related) { }

		private static readonly string[] extraFields = new[] {
			"person_id",
		};

		internal override IEnumerable<string> Fields => base.Fields.Concat(extraFields);
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			{ "name", AddressBookFieldDescriptor.ContactName },
			{ "function", AddressBookFieldDescriptor.JobTitle },
			{ "work_email", AddressBookFieldDescriptor.Email },
			{ "work_phone", AddressBookFieldDescriptor.Phone },
			{ "work_mobile", Mobile },
		};
		/// <summary>
		/// Both stay empty, so no descriptor maps back to a property and no descriptor is required.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[0];

		public override string GetAbrIdFromJson(JObject json)
		{
			// A null json or a record without an id gives null; otherwise Type holds this record
			// type's Id.
			var id = (string)json?["id"];
			if (id == null)
				return null;
			var o = new SimplicateId {
				Id = id,
				Type = Id,
				Url = (string)json["simplicate_url"],
				EmployeePersonId = (string)json["person_id"],
			};
			return JsonConvert.SerializeObject(o, Formatting.None);
		}
	}
}
