/*
 * Maps Halo user records onto address book fields in both directions, using two mirrored
 * dictionaries: one keyed by JSON property path, one keyed by field descriptor. These maps, the ID
 * format and the list response property are supplied to the base record type as overrides.
 * Searches whose ID starts with "User/" are answered by fetching that single user directly. The
 * Default Site field is built from a template that combines two JSON properties rather than read
 * from one path.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.Halo.Api.RelatedRecordTypes;
using IXRIRIX.Common;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;

namespace CrmAddin.Halo.Api.RecordTypes
{
	internal class UserRecordType : HaloRecordType
	{
		internal static string SingularName { get { return "User"; } }
		internal static string PluralName { get { return SingularName + "s"; } }
		protected override string IdFormat { get { return "User/{0}"; } }
		protected override string ListResponseDataProperty { get { return "users"; } }
		protected override bool SearchReturnsLimitedData { get { return false; } }
		/// <summary>
		/// Each extra field is cloned from a standard descriptor under a new display name, so
		/// several phone, email and street fields can coexist; the trailing comment gives the JSON
		/// property it maps to.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor Username = AddressBookFieldDescriptor.ContactName.CloneWithNewName("Username");//Field "name"
		internal static readonly AddressBookFieldDescriptor Default_Site = AddressBookFieldDescriptor.CompanyName.CloneWithNewName("Default Site");//Field "{client_name}/{site_name}"
		internal static readonly AddressBookFieldDescriptor Home = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home");//Field "homenumber"
		internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");//Field "mobilenumber"
		internal static readonly AddressBookFieldDescriptor Mobile_2 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile 2");//Field "mobilenumber2"
		internal static readonly AddressBookFieldDescriptor Email_2 = AddressBookFieldDescriptor.Email.CloneWithNewName("Email 2");//Field "email2"
		internal static readonly AddressBookFieldDescriptor Email_3 = AddressBookFieldDescriptor.Email.CloneWithNewName("Email 3");//Field "email3"
		internal static readonly AddressBookFieldDescriptor Line_1 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 1");//Field "primary_address.line1"
		internal static readonly AddressBookFieldDescriptor Line_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2");//Field "primary_address.line2"
		internal static readonly AddressBookFieldDescriptor Line_3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 3");//Field "primary_address.line3"
		internal static readonly AddressBookFieldDescriptor Line_4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 4");//Field "primary_address.line4"

		/// <summary>
		/// Dotted keys address nested objects such as primary_address, while the braced key is a
		/// template that GetFieldValue expands. Every pair here must be mirrored in
		/// DescriptorToPropertyMap.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			//Displayed Fields
			{ "name", Username },
			{ "{client_name}/{site_name}", Default_Site },
			{ "fax", AddressBookFieldDescriptor.Fax },
			{ "phonenumber", AddressBookFieldDescriptor.Phone },
			{ "homenumber", Home },
			{ "mobilenumber", Mobile },
			{ "mobilenumber2", Mobile_2 },
			{ "emailaddress", AddressBookFieldDescriptor.Email },
			{ "email2", Email_2 },
			{ "email3", Email_3 },
			{ "primary_address.line1", Line_1 },
			{ "primary_address.line2", Line_2 },
			{ "primary_address.line3", Line_3 },
			{ "primary_address.line4", Line_4 },
			{ "primary_address.postcode", AddressBookFieldDescriptor.PostalCode },

		};

		/// <summary>
		/// A repeated key in either initializer throws when the class is constructed, so each
		/// descriptor and each property may appear only once.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			//Displayed Fields
			{ Username, "name" },
			{ Default_Site, "{client_name}/{site_name}" },
			{ AddressBookFieldDescriptor.Fax, "fax" },
			{ AddressBookFieldDescriptor.Phone, "phonenumber" },
			{ Home, "homenumber" },
			{ Mobile, "mobilenumber" },
			{ Mobile_2, "mobilenumber2" },
			{ AddressBookFieldDescriptor.Email, "emailaddress" },
			{ Email_2, "email2" },
			{ Email_3, "email3" },
			{ Line_1, "primary_address.line1" },
			{ Line_2, "primary_address.line2" },
			{ Line_3, "primary_address.line3" },
			{ Line_4, "primary_address.line4" },
			{ AddressBookFieldDescriptor.PostalCode, "primary_address.postcode" },
		};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
			{
				Username,
				Default_Site,
			};

		/// <summary>
		/// Related tickets, assets and CRM notes are registered as the related record types for a
		/// user.
		/// </summary>
		public UserRecordType(HaloAddinBase addin) : base(addin, "Users", "User", true,
			new HaloRelatedTicketsType(addin),
			new HaloRelatedAssetsType(addin),
			new HaloRelatedCrmNotesType(addin)
			)
		{ }

		protected override IXRIRIX.Common.Extensions.AddressBookRecordExtensions.NameMatchFlags NameMatchFlags { get { return IXRIRIX.Common.Extensions.AddressBookRecordExtensions.NameMatchFlags.PersonName; } }

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			// A null Id falls through ?? to false and goes to the base search; the prefix check is
			// ordinal, so it is case-sensitive.
			if (searchParameters.Id?.StartsWith("User/", StringComparison.Ordinal) ?? false)
			{
				// "User/42" splits into ["User", "42"] and fetches "Users/42"; any segments after
				// the second are ignored.
				var id = searchParameters.Id.Split('/');
				var user = await GetAsync($"Users/{id[1]}").ConfigureAwait(false);
				return new AddressBookRecord[] { user };
			}

			return await base.SearchAsync(searchParameters).ConfigureAwait(false);
		}

		public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
		{
			// Every descriptor except Default_Site is read by the base implementation from its
			// mapped property.
			if (descriptor != Default_Site) return base.GetFieldValue(descriptor, property, json);

			// The lazy match stops at the first closing brace, so each placeholder is matched
			// separately, and group 2 holds the bare property name.
			var regex = new Regex("({)(.*?)(})");
			// With client_name "Acme" and site_name "Main" the result is "Acme/Main"; if site_name
			// is absent, its placeholder stays, giving "Acme/{site_name}".
			var value = regex.Replace(property, m => (string)json.SelectToken(m.Groups[2].Value) ?? m.Value);

			return value;
		}
	}
}
