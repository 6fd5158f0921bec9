/*
 * Describes the Halo user record to the address book layer, supplying the lookup tables and search
 * settings the HaloRecordType base consumes and overriding field reading for one composite field.
 * Two mirrored dictionaries map user JSON property names to descriptors. These include extra
 * phone, email and address-line descriptors cloned from the standard ones with new names. The
 * default site is not a single property: its key is a template whose placeholders GetFieldValue
 * fills from the user JSON, while every other field is read by the base class.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Halo.Api
{
	// ReSharper disable once UnusedType.Global
	internal class UserRecordType : HaloRecordType
	{
		#region Parameters

		internal static string SingularName => "User";

		internal static string PluralName => SingularName + "s";

		protected override string IdFormat => "Users/{0}";

		#region Quirk

		protected override string ListResponseDataProperty => "users";

		protected override bool SearchReturnsLimitedData => false;

		protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlags
			=> AddressBookRecordExtensions.NameMatchFlags.SplitSingleWord;

		#endregion Quirk

		#endregion Parameters

		#region Optional parameters

		internal static readonly AddressBookFieldDescriptor
			Username = AddressBookFieldDescriptor.ContactName.CloneWithNewName("Username"),
			Default_Site = AddressBookFieldDescriptor.CompanyName.CloneWithNewName("Default Site"),
			Home = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"),
			Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile"),
			Mobile_2 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile 2"),
			Email_2 = AddressBookFieldDescriptor.Email.CloneWithNewName("Email 2"),
			Email_3 = AddressBookFieldDescriptor.Email.CloneWithNewName("Email 3"),
			Line_1 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 1"),
			Line_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2"),
			Line_3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 3"),
			Line_4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 4");

		/// <summary>
		/// The "{client_name}/{site_name}" key is a template rather than a JSON name, and
		/// GetFieldValue resolves it. The street descriptor is cloned four times so each address
		/// line gets its own key.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
		 = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["name"] = Username,
			["{client_name}/{site_name}"] = Default_Site,
			["fax"] = AddressBookFieldDescriptor.Fax,
			["phonenumber"] = AddressBookFieldDescriptor.Phone,
			["homenumber"] = Home,
			["mobilenumber"] = Mobile,
			["mobilenumber2"] = Mobile_2,
			["emailaddress"] = AddressBookFieldDescriptor.Email,
			["email2"] = Email_2,
			["email3"] = Email_3,
			["primary_address.line1"] = Line_1,
			["primary_address.line2"] = Line_2,
			["primary_address.line3"] = Line_3,
			["primary_address.line4"] = Line_4,
			["primary_address.postcode"] = AddressBookFieldDescriptor.PostalCode
		};

		/// <summary>
		/// Mirror of PropertyToDescriptorMap, so keep both tables in step when adding or renaming a
		/// field.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
		 = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[Username] = "name",
			[Default_Site] = "{client_name}/{site_name}",
			[AddressBookFieldDescriptor.Fax] = "fax",
			[AddressBookFieldDescriptor.Phone] = "phonenumber",
			[Home] = "homenumber",
			[Mobile] = "mobilenumber",
			[Mobile_2] = "mobilenumber2",
			[AddressBookFieldDescriptor.Email] = "emailaddress",
			[Email_2] = "email2",
			[Email_3] = "email3",
			[Line_1] = "primary_address.line1",
			[Line_2] = "primary_address.line2",
			[Line_3] = "primary_address.line3",
			[Line_4] = "primary_address.line4",
			[AddressBookFieldDescriptor.PostalCode] = "primary_address.postcode"
		};

		/// <summary>
		/// A user record needs both the username and the default site.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }
			= { Username, Default_Site };

		public UserRecordType(ICrmAddin addin)
			: base(addin, "Users", "User", true) { }

		#endregion Optional parameters

		public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
		{
			// Only the default site needs template expansion, and every other descriptor takes the
			// base lookup.
			if (descriptor != Default_Site)
			{
				return base.GetFieldValue(descriptor, property, json);
			}
			// Each non-greedy brace group is replaced by the JSON token named inside it, and a
			// missing token leaves the placeholder text as it was. With client_name "North" and
			// site_name "Main" the result is "North/Main", and without site_name it is
			// "North/{site_name}".
			return Regex.Replace(property, "({)(.*?)(})", m => (string)json.SelectToken(m.Groups[2].Value) ?? m.Value);
		}
	}
}
