/*
 * Describes the candidates record type: its API id and display names, search support, and the
 * tables that translate candidate JSON properties to address book fields and back. Reading covers
 * sixteen properties, while the reverse table covers only five (names, email, phone, company), and
 * FirstName is the single required field.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.RecruitCrm.Api
{
	internal class RecruitCandidateRecordType : RecruitRecordType
	{
		public RecruitCandidateRecordType(RecruitCrmAddin addin) : base(addin, "candidates", SingularName)
		{
		}

		internal static string SingularName => "Candidate";

		/// <summary>
		/// Appends an s, so Candidate gives Candidates.
		/// </summary>
		internal static string PluralName => SingularName + "s";

		internal override bool SupportsSearch => true;

		/// <summary>
		/// Several properties land in loosely related fields: locality fills County, current_status
		/// fills ContactType, specialization fills Department and resource_url fills Website.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
			new Dictionary<string, AddressBookFieldDescriptor>
			{
				["first_name"] = AddressBookFieldDescriptor.FirstName,
				["last_name"] = AddressBookFieldDescriptor.LastName,
				["email"] = AddressBookFieldDescriptor.Email,
				["contact_number"] = AddressBookFieldDescriptor.Phone,
				["avatar"] = AddressBookFieldDescriptor.Picture,
				["current_organization"] = AddressBookFieldDescriptor.CompanyName,
				["city"] = AddressBookFieldDescriptor.City,
				["locality"] = AddressBookFieldDescriptor.County,
				["state"] = AddressBookFieldDescriptor.State,
				["country"] = AddressBookFieldDescriptor.Country,
				["address"] = AddressBookFieldDescriptor.Street,
				["position"] = AddressBookFieldDescriptor.JobTitle,
				["candidate_summary"] = AddressBookFieldDescriptor.Notes,
				["current_status"] = AddressBookFieldDescriptor.ContactType,
				["specialization"] = AddressBookFieldDescriptor.Department,
				["resource_url"] = AddressBookFieldDescriptor.Website,
			};

		/// <summary>
		/// Only these five fields have a property name to map back to; fields such as City or Notes
		/// appear only on the read side.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
			new Dictionary<AddressBookFieldDescriptor, string>
			{
				[AddressBookFieldDescriptor.FirstName] = "first_name",
				[AddressBookFieldDescriptor.LastName] = "last_name",
				[AddressBookFieldDescriptor.Email] = "email",
				[AddressBookFieldDescriptor.Phone] = "contact_number",
				[AddressBookFieldDescriptor.CompanyName] = "current_organization",
			};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
			AddressBookFieldDescriptor.FirstName,
		};
	}
}
