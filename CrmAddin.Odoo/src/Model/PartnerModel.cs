/*
 * Maps Odoo partner records (the res.partner resource) to and from the add-in's address-book
 * records. InitializeFields walks the server's field definitions, attaches address-book
 * descriptors and decides which fields may be filled on create. GetSearchCriteria turns search
 * parameters into a flat list of comparisons, and falls back to Comparison.AlwaysFalse alone as
 * soon as one part cannot be expressed. CreateEntityFromAbr and GetABFields are the two directions
 * of conversion: the first decides person versus company and HTML-encodes notes, and the second
 * undoes both and adds state, country and picture for records that already have an id.
 */
namespace CrmAddin.Odoo.Model
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using CrmAddin.Odoo.JsonRpc;
	using IXRIRIX.Common;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Graphics;
	using IXRIRIX.Common.Logging;

	internal class PartnerModel : OdooModel<PartnerEntity>
	{
		internal static readonly string[] TelFields = new[] { "phone", "mobile" };
		internal static readonly string[] NameFields = new[] { "name", "company_name" };
		internal static readonly string[] OtherFields = new[] { "website", "function" };
		internal static readonly string[] AddressFields = new[] { "street", "street2", "city", "zip" };

		internal override string[] SupportedFieldNames { get; } = new[]
		{
			"street", "street2", "city", "zip", "state_id", "country_id",
			"name", "parent_name", "company_name", "company_type", "function",
			"comment", "website", "image_128",
			"email", "phone", "mobile"
		};

		/// <summary>
		/// Stores the server's field list and sets Descriptor and MakeAvailableForCreate on each
		/// field; a name with no case below keeps a null descriptor and is never creatable.
		/// </summary>
		internal override void InitializeFields(FieldDef[] availableFields)
		{
			AvailableFields = availableFields;

			foreach (var field in AvailableFields)
			{
				AddressBookFieldDescriptor descriptor = null;
				var supported = true;
				switch (field.Name)
				{
					case "city":
						descriptor = AddressBookFieldDescriptor.City;
						break;
					case "zip":
						descriptor = AddressBookFieldDescriptor.PostalCode;
						break;
					case "street2":
					case "street":
						descriptor = AddressBookFieldDescriptor.Street;
						break;
					case "email":
						descriptor = AddressBookFieldDescriptor.Email;
						break;
					case "phone":
						descriptor = AddressBookFieldDescriptor.Phone;
						break;
					case "mobile":
						descriptor = AddressBookFieldDescriptor.Phone;
						break;
					case "company_type":
						descriptor = AddressBookFieldDescriptor.ContactType;
						supported = false;
						break;
					case "country_id":
						descriptor = AddressBookFieldDescriptor.Country;
						supported = false;
						break;
					case "image_128":
						descriptor = AddressBookFieldDescriptor.Picture;
						supported = false;
						break;
					case "state_id":
						descriptor = AddressBookFieldDescriptor.State;
						supported = false;
						break;
					case "function":
						descriptor = AddressBookFieldDescriptor.JobTitle;
						break;
					case "comment":
						descriptor = AddressBookFieldDescriptor.Notes;
						break;
					case "website":
						descriptor = AddressBookFieldDescriptor.Website;
						break;
				}

				// A field is creatable only if it is mapped, is not one of the four unsupported
				// fields and is not read-only on the server.
				field.MakeAvailableForCreate = supported && !field.Readonly && descriptor != null;
				// A null descriptor makes the test compare DisplayString with itself, so null is
				// kept. A descriptor whose Name already equals the display string is reused as is;
				// otherwise a clone named after the display string keeps the Odoo label.
				field.Descriptor = (descriptor?.Name ?? field.DisplayString) == field.DisplayString
					? descriptor
					: descriptor.CloneWithNewName(field.DisplayString);
			}
		}

		protected override string PictureFieldName => "image_128";
		public override string SingularName => "Partner";
		public override string ApiResource => "res.partner";
		public override bool SupportsCreatePhoneActivity => true;
		public override bool SupportsCreatePhoneActivityAndShow => true;
		/// <summary>
		/// Criteria collected here are combined into one list. If TryAddCriteria rejects any part,
		/// or the id belongs to another model, only Comparison.AlwaysFalse is returned and
		/// everything collected so far is dropped.
		/// </summary>
		protected override Criterion[] GetSearchCriteria(bool activeOnly, SearchParameters searchParameters)
		{
			var criteria = new List<Criterion>();

			if (activeOnly)
			{
				criteria.Add(new Comparison("active", "=", "true"));
			}

			// The id is split into a model name and a record id; an id whose model part is not
			// PartnerEntity gives the always-false result.
			if (!string.IsNullOrWhiteSpace(searchParameters.Id))
			{
				var (modelName, id) = OdooAddin.ParseId(searchParameters.Id);
				if (modelName == nameof(PartnerEntity))
				{
					criteria.Add(new Comparison("id", "=", id));
				}
				else
				{
					return new[] { Comparison.AlwaysFalse };
				}
			}

			if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
			{
				// Puts % between every digit, e.g. digits 4915 give 4%9%1%5, so a like match
				// succeeds whatever separators the stored number has between its digits.
				var term = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.AsEnumerable());
				if (!TryAddCriteria(criteria, TelFields, "like", term))
				{
					return new[] { Comparison.AlwaysFalse };
				}
			}

			if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress)
				&& !TryAddCriteria(criteria, nameof(PartnerEntity.email), "ilike", searchParameters.EmailAddress))
			{
				return new[] { Comparison.AlwaysFalse };
			}

			// Name words are joined by spaces and searched as one phrase; a null Names list gives
			// an empty query, which is skipped. Others and Places below work the same way.
			var query = string.Join(" ", searchParameters.Names ?? Enumerable.Empty<string>()).Trim();
			if (!string.IsNullOrWhiteSpace(query)
				&& !TryAddCriteria(criteria, NameFields, "ilike", query))
			{
				return new[] { Comparison.AlwaysFalse };
			}

			var other = string.Join(" ", searchParameters.Others ?? Enumerable.Empty<string>()).Trim();
			if (!string.IsNullOrWhiteSpace(other)
				&& !TryAddCriteria(criteria, OtherFields, "ilike", other))
			{
				return new[] { Comparison.AlwaysFalse };
			}

			var address = string.Join(" ", searchParameters.Places ?? Enumerable.Empty<string>()).Trim();
			if (!string.IsNullOrWhiteSpace(address)
				&& !TryAddCriteria(criteria, AddressFields, "ilike", address))
			{
				return new[] { Comparison.AlwaysFalse };
			}

			return criteria.ToArray();
		}

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
		{
			var contact = base.CreateEntityFromAbr(abr) as PartnerEntity;
			var name = abr.ContactName;
			// No contact name means the record is a company, so its name comes from CompanyName,
			// and a null CompanyName throws ArgumentException.
			if (string.IsNullOrEmpty(name))
			{
				contact.is_company = true;
				contact.name = abr.CompanyName
					?? throw new ArgumentException("Either contact or company name is required");
			}
			else
			{
				contact.name = name;
				contact.company_name = abr.CompanyName;
			}

			// show notes in HTML body
			if (!string.IsNullOrEmpty(contact.comment))
			{
				// HtmlEncode makes characters such as < and & appear as text rather than markup
				// inside the paragraph; GetABFields turns the HTML back into text when reading.
				contact.comment = $"<p>{System.Web.HttpUtility.HtmlEncode(contact.comment)}</p>";
			}

			return contact;
		}

		protected override AddressBookField[] GetABFields(CrmEntity entity)
		{
			var partner = entity as PartnerEntity;
			// Converts the HTML comment back to plain text on the entity itself, before
			// base.GetABFields reads the entity.
			if (!string.IsNullOrEmpty(partner.comment))
			{
				CrmAddin.Common.HtmlHelper.TryGetTextFromHtml(partner.comment, out var text);
				partner.comment = text;
			}

			var fields = new List<AddressBookField>(base.GetABFields(entity));

			// A partner counts as a company if either is_company or company_type says so; it then
			// has no contact name, and its own name is the company name. A person uses
			// company_name and falls back to parent_name, e.g. a person with company_name unset
			// and parent_name set shows the parent's name as company.
			var name = partner.is_company || partner.company_type == "company"
				? null
				: partner.name;

			var companyName = partner.is_company || partner.company_type == "company"
				? partner.name
				: partner.company_name ?? partner.parent_name;

			// Find-or-add makes sure the company and contact name fields are present; their values
			// are overwritten here even when null.
			var i = fields.FirstOrDefault(abf => abf.Descriptor.WellKnownName == FieldWellKnownName.CompanyName);
			if (i == null)
			{
				i = new AddressBookField(AddressBookFieldDescriptor.CompanyName, null);
				fields.Add(i);
			}

			i.Value = companyName;

			var n = fields.FirstOrDefault(abf => abf.Descriptor.WellKnownName == FieldWellKnownName.ContactName);
			if (n == null)
			{
				n = new AddressBookField(AddressBookFieldDescriptor.ContactName, null);
				fields.Add(n);
			}

			n.Value = name;

			if (!string.IsNullOrEmpty(entity.GetId()))
			{
				// state_id and country_id are read as a pair of id and display name. The name at
				// index 1 is used, and anything shorter than two elements gives null.
				AddOrUpdateField(fields, "state_id", partner.state_id?.Count > 1
					? partner.state_id[1]
					: null);
				AddOrUpdateField(fields, "country_id", partner.country_id?.Count > 1
					? partner.country_id[1]
					: null);

				// A picture that is not valid base64 is logged as a warning and left out, so one
				// bad image does not fail the whole conversion.
				if (!string.IsNullOrEmpty(partner.image_128))
				{
					try
					{
						AddOrUpdateField(fields, "image_128", new RawImage(Convert.FromBase64String(partner.image_128)));
					}
					catch (Exception ex)
					{
						Logger.Warning($"Could not decode image of {partner.GetId()}. Error: {ex.Message}");
					}
				}
			}

			return fields.ToArray();
		}
	}
}
