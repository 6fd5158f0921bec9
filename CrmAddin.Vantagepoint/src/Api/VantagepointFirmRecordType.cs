/*
 * Binds the shared record-type base to the Vantagepoint firm resource and adds one derived field.
 * The constructor extends the base field list with VendorInd, and GetFieldValue intercepts the
 * ContactType descriptor to build its text from the ClientInd and VendorInd flags, passing every
 * other descriptor to the base. The named clones split primary, billing and payment addresses,
 * emails, phones and faxes into separate fields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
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
	class VantagepointFirmRecordType : VantagepointRecordType
	{
		internal static readonly AddressBookFieldDescriptor
		Primary_Address_1 = Street.CloneWithNewName("Primary Address 1"),
		Primary_Address_2 = Street.CloneWithNewName("Primary Address 2"),
		Primary_Address_3 = Street.CloneWithNewName("Primary Address 3"),
		Primary_Address_4 = Street.CloneWithNewName("Primary Address 4"),
		Primary_City = City.CloneWithNewName("Primary City"),
		Primary_State = State.CloneWithNewName("Primary State"),
		Primary_Zip = PostalCode.CloneWithNewName("Primary Zip"),
		Primary_Country = Country.CloneWithNewName("Primary Country"),
		Billing_Email = Email.CloneWithNewName("Billing Email"),
		Payment_Email = Email.CloneWithNewName("Payment Email"),
		Billing_Phone = Phone.CloneWithNewName("Billing Phone"),
		Payment_Phone = Phone.CloneWithNewName("Payment Phone"),
		Billing_Fax = Fax.CloneWithNewName("Billing Fax"),
		Payment_Fax = Fax.CloneWithNewName("Payment Fax");

		/// <summary>
		/// Holds the field list served by the FieldList override.
		/// </summary>
		private readonly string[] _fields;

		internal static string SingularName => "Firm";
		internal static string PluralName => SingularName + "s";

		public VantagepointFirmRecordType(VantagepointAddin addin) : base(addin, "firm", "Firm")
		{
			// Calls base.FieldList explicitly because the override below returns _fields, which is
			// still null at this point; VendorInd has no entry in either map, yet GetFieldValue
			// reads it.
			_fields = base.FieldList.Concat(new[] { "VendorInd" }).ToArray();
		}

		protected override string IdProperty => "ClientID";
		protected override string IdFormat => "Firms:{0}";
		/// <summary>
		/// Returns the array built once in the constructor.
		/// </summary>
		internal override string[] FieldList => _fields;
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["PrimaryAddress1"] = Primary_Address_1,
			["PrimaryAddress2"] = Primary_Address_2,
			["PrimaryAddress3"] = Primary_Address_3,
			["PrimaryAddress4"] = Primary_Address_4,
			["PrimaryCity"] = Primary_City,
			["PrimaryState"] = Primary_State,
			["PrimaryZip"] = Primary_Zip,
			["PrimaryCountry"] = Primary_Country,
			["Name"] = CompanyName,
			["PrimaryEmail"] = Email,
			["BillingEmail"] = Billing_Email,
			["PaymentEmail"] = Payment_Email,
			["PrimaryPhone"] = Phone,
			["BillingPhone"] = Billing_Phone,
			["PaymentPhone"] = Payment_Phone,
			["PrimaryFax"] = Fax,
			["BillingFax"] = Billing_Fax,
			["PaymentFax"] = Payment_Fax,
			["Memo"] = Notes,
			["WebSite"] = Website,
			["ClientInd"] = ContactType,
			["HasPhoto"] = Picture,
		};
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[Primary_Address_1] = "PrimaryAddress1",
			[Primary_Address_2] = "PrimaryAddress2",
			[Primary_Address_3] = "PrimaryAddress3",
			[Primary_Address_4] = "PrimaryAddress4",
			[Primary_City] = "PrimaryCity",
			[Primary_State] = "PrimaryState",
			[Primary_Country] = "PrimaryCountry",
			[CompanyName] = "Name",
			[Email] = "PrimaryEmail",
			[Billing_Email] = "BillingEmail",
			[Payment_Email] = "PaymentEmail",
			[Notes] = "Memo",
			[Website] = "WebSite",
			[ContactType] = "ClientInd",
			[Picture] = "HasPhoto",
		};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();
		/// <summary>
		/// Firms are matched on company name rather than person name.
		/// </summary>
		protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlags => AddressBookRecordExtensions.NameMatchFlags.CompanyName;

		public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
		{
			// Casting both sides to object forces a reference comparison, so only the exact
			// ContactType instance takes this branch, whatever operators the descriptor type
			// defines.
			if ((object)descriptor == (object)ContactType)
			{
				string isMultiple = "";
				// A missing or non-Y flag counts as not set; the string cast yields null for a
				// missing property.
				if ("Y" == (string)json["ClientInd"])
				{
					isMultiple = "Client";
				}
				if ("Y" == (string)json["VendorInd"])
				{
					// Adds the separator only after Client: both flags give "Client & Vendor",
					// VendorInd alone gives "Vendor", and neither gives an empty string.
					if (isMultiple != "")
					{
						isMultiple += " & ";
					}
					isMultiple += "Vendor";
				}
				return isMultiple;
			}
			// Every other descriptor goes to the base implementation unchanged.
			return base.GetFieldValue(descriptor, property, json);
		}
	}
}
