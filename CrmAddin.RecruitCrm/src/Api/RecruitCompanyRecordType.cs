/*
 * Describes the companies record type with fewer mapped fields than candidates, no search and no
 * phone activities; CompanyName is the single required field and, with Phone, the only one mapped
 * back to a property.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.RecruitCrm.Api
{
	internal class RecruitCompanyRecordType : RecruitRecordType
	{
		public override bool SupportsCreatePhoneActivity => false;
		public override bool SupportsCreatePhoneActivityAndShow => false;

		public RecruitCompanyRecordType(RecruitCrmAddin addin) : base(addin, "companies", SingularName)
		{
		}

		internal static string SingularName => "Company";

		/// <summary>
		/// Drops the final letter and adds ies, so Company becomes Compan + ies = Companies.
		/// </summary>
		internal static string PluralName => SingularName.Substring(0, SingularName.Length - 1) + "ies";

		/// <summary>
		/// Without search, companies come only from the cached listing, which the settings screen
		/// tells the user.
		/// </summary>
		internal override bool SupportsSearch => false;

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
			new Dictionary<string, AddressBookFieldDescriptor>
			{
				["company_name"] = AddressBookFieldDescriptor.CompanyName,
				["about_company"] = AddressBookFieldDescriptor.Notes,
				["contact_number"] = AddressBookFieldDescriptor.Phone,
				["logo"] = AddressBookFieldDescriptor.Picture,
				["city"] = AddressBookFieldDescriptor.City,
				["address"] = AddressBookFieldDescriptor.Street,
				["website"] = AddressBookFieldDescriptor.Website,
			};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
			new Dictionary<AddressBookFieldDescriptor, string>
			{
				[AddressBookFieldDescriptor.CompanyName] = "company_name",
				[AddressBookFieldDescriptor.Phone] = "contact_number",
			};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
			AddressBookFieldDescriptor.CompanyName,
		};
	}
}
