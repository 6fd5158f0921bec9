/*
 * Binds the shared record-type base to the Vantagepoint employee resource, with the same shape as
 * the contact type: resource names, ID property and format, and two maps between JSON property
 * names and field descriptors. Employees get three address lines, a department taken from
 * OrganizationName, and Mobile and Home clones of Phone, with no pager.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.IntraApp;

using static IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor;

namespace CrmAddin.Vantagepoint.Api
{
	class VantagepointEmployeeRecordType : VantagepointRecordType
	{
		/// <summary>
		/// Static readonly, set before any instance exists, so the map initializers below can read
		/// them.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor
		Address_1 = Street.CloneWithNewName("Address 1"),
		Address_2 = Street.CloneWithNewName("Address 2"),
		Address_3 = Street.CloneWithNewName("Address 3"),
		Mobile = Phone.CloneWithNewName("Mobile"),
		Home = Phone.CloneWithNewName("Home");

		internal static string SingularName => "Employee";
		internal static string PluralName => SingularName + "s";

		public VantagepointEmployeeRecordType(VantagepointAddin addin) : base(addin, "employee", "Employee")
		{
		}

		/// <summary>
		/// The ID property has the same name as the resource's singular label.
		/// </summary>
		protected override string IdProperty => "Employee";
		protected override string IdFormat => "Employees:{0}";
		/// <summary>
		/// The default comparer is case-sensitive, so keys such as EMail and FAX match only those
		/// exact spellings, unlike the contact map's Email and Fax.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["Address1"] = Address_1,
			["Address2"] = Address_2,
			["Address3"] = Address_3,
			["City"] = City,
			["State"] = State,
			["Zip"] = PostalCode,
			["Country"] = Country,
			["TitleName"] = ContactName,
			["EmployeeCompanyName"] = CompanyName,
			["OrganizationName"] = Department,
			["Title"] = JobTitle,
			["EMail"] = Email,
			["WorkPhone"] = Phone,
			["MobilePhone"] = Mobile,
			["FAX"] = Fax,
			["HomePhone"] = Home,
			["HasPhoto"] = Picture,
		};
		/// <summary>
		/// Holds the same 17 pairs as the map above, reversed.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[Address_1] = "Address1",
			[Address_2] = "Address2",
			[Address_3] = "Address3",
			[City] = "City",
			[State] = "State",
			[PostalCode] = "Zip",
			[Country] = "Country",
			[ContactName] = "TitleName",
			[CompanyName] = "EmployeeCompanyName",
			[Department] = "OrganizationName",
			[JobTitle] = "Title",
			[Email] = "EMail",
			[Phone] = "WorkPhone",
			[Mobile] = "MobilePhone",
			[Fax] = "FAX",
			[Home] = "HomePhone",
			[Picture] = "HasPhoto",
		};
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();
		/// <summary>
		/// Names are matched as person names, as for contacts.
		/// </summary>
		protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlags => AddressBookRecordExtensions.NameMatchFlags.PersonName;
	}
}
