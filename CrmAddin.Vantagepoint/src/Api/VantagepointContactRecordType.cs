/*
 * Binds the shared record-type base to the Vantagepoint contact resource: the constructor passes
 * the resource names, and the overrides supply the ID property, the ID format and two lookup maps
 * between JSON property names and address-book field descriptors. The extra descriptors are clones
 * of Street and Phone with new names, so a contact can carry four address lines and three phones
 * beyond the main one.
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
	class VantagepointContactRecordType : VantagepointRecordType
	{
		/// <summary>
		/// Static readonly, so these are set before any instance exists and the instance map
		/// initializers below can use them.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor
		Address_1 = Street.CloneWithNewName("Address 1"),
		Address_2 = Street.CloneWithNewName("Address 2"),
		Address_3 = Street.CloneWithNewName("Address 3"),
		Address_4 = Street.CloneWithNewName("Address 4"),
		Mobile = Phone.CloneWithNewName("Mobile"),
		Home = Phone.CloneWithNewName("Home"),
		Pager = Phone.CloneWithNewName("Pager");

		internal static string SingularName => "Contact";
		/// <summary>
		/// Appends s to the singular, giving Contacts.
		/// </summary>
		internal static string PluralName => SingularName + "s";

		public VantagepointContactRecordType(VantagepointAddin addin) : base(addin, "contact", "Contact")
		{
		}

		protected override string IdProperty => "ContactID";
		protected override string IdFormat => "Contacts:{0}";
		/// <summary>
		/// Lookups use the default case-sensitive string comparer, so each key must match the JSON
		/// property spelling exactly.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["Address1"] = Address_1,
			["Address2"] = Address_2,
			["Address3"] = Address_3,
			["Address4"] = Address_4,
			["City"] = City,
			["State"] = State,
			["Zip"] = PostalCode,
			["Country"] = Country,
			["flName"] = ContactName,
			["Company"] = CompanyName,
			["Title"] = JobTitle,
			["Email"] = Email,
			["Phone"] = Phone,
			["Fax"] = Fax,
			["CellPhone"] = Mobile,
			["HomePhone"] = Home,
			["Pager"] = Pager,
			["Memo"] = Notes,
			["Website"] = Website,
			["CustContactType"] = ContactType,
			["HasPhoto"] = Picture,
		};
		/// <summary>
		/// Holds the same 21 pairs as the map above, reversed.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[Address_1] = "Address1",
			[Address_2] = "Address2",
			[Address_3] = "Address3",
			[Address_4] = "Address4",
			[City] = "City",
			[State] = "State",
			[PostalCode] = "Zip",
			[Country] = "Country",
			[ContactName] = "flName",
			[CompanyName] = "Company",
			[JobTitle] = "Title",
			[Email] = "Email",
			[Phone] = "Phone",
			[Fax] = "Fax",
			[Mobile] = "CellPhone",
			[Home] = "HomePhone",
			[Pager] = "Pager",
			[Notes] = "Memo",
			[Website] = "Website",
			[ContactType] = "CustContactType",
			[Picture] = "HasPhoto",
		};
		/// <summary>
		/// Empty, so no descriptor is required for a contact.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();
		protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlags => AddressBookRecordExtensions.NameMatchFlags.PersonName;
	}
}
