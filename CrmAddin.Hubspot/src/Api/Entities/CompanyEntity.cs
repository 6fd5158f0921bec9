/*
 * Maps company records between HubSpot properties and address-book fields, and turns address-book
 * search input into HubSpot search filter groups. The constructor fixes the property mappings and
 * appends one phone mapping per phone property the caller supplies. GetSearchFilterGroups starts
 * from phone-based groups or from one empty group. It then adds name, city and free-word filters
 * to each group that still holds fewer than six filters.
 */
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Hubspot.Api.RelatedEntities;
using CrmAddin.Hubspot.Api.Types;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Hubspot.Api.Entities
{
	internal class CompanyEntity : HubspotEntity
	{
		private static readonly string[] ValidContactTypes = { "PROSPECT", "PARTNER", "RESELLER", "VENDOR", "OTHER" };

		internal CompanyEntity(HubspotAddin addin, IEnumerable<Property> phoneProps)
			: base(addin, new AddressBookRecordType(addin, "Companies", "Company", true, false, addin.AllRelatedEntities.Select(e => e.RecordType).ToArray(), false),
				"companies", "company", "hs_lastmodifieddate", new[]
			{
				new PropertyMap("type", AddressBookFieldDescriptor.ContactType, ValidContactTypes),
				new PropertyMap("address", AddressBookFieldDescriptor.Street),
				new PropertyMap("city", AddressBookFieldDescriptor.City),
				new PropertyMap("state", AddressBookFieldDescriptor.State),
				new PropertyMap("zip", AddressBookFieldDescriptor.PostalCode),
				new PropertyMap("country", AddressBookFieldDescriptor.Country),
				new PropertyMap("address2", new AddressBookFieldDescriptor("street2", IXRIRIX.Common.CrmAddin.FieldType.Text, IXRIRIX.Common.CrmAddin.FieldWellKnownName.Custom, "Street 2", AddressBookFieldDescriptor.Street.Ordinal)),
				new PropertyMap("description", AddressBookFieldDescriptor.Notes),
				new PropertyMap("name", AddressBookFieldDescriptor.CompanyName),
				new PropertyMap("phone", AddressBookFieldDescriptor.Phone),
				new PropertyMap("website", AddressBookFieldDescriptor.Website),
			}.Union(phoneProps.Select(p => new PropertyMap(p.Name, AddressBookFieldDescriptor.Phone.ButWithName(p.Label))))) { }

		internal override IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search)
		{
			// Companies are never matched by email, so an email search yields no groups at all.
			if (!string.IsNullOrEmpty(search.EmailAddress))
				return Enumerable.Empty<FilterGroup>();

			var query = new List<FilterGroup>();

			if (search.TelephoneNumber != null)
			{
				query.AddRange(GetPhoneSearchFilters(search.TelephoneNumber));

				// This setting adds, for each entry of PhoneProps, a group that only requires that
				// property to be set; the filters added below then narrow these groups.
				if (Addin.Settings.UseInefficientCompanyTelSearch)
					foreach (var phoneProp in PhoneProps)
						query.Add(new FilterGroup(new Filter(phoneProp, "HAS_PROPERTY", null)));
			}
			else
				query.Add(new FilterGroup(Enumerable.Empty<Filter>()));


			if (search.Names != null && search.Names.Any(n => !string.IsNullOrEmpty(n)))
			{
				var name = string.Join(" ", search.Names);
				// Groups already holding six filters are skipped, so the term is left out of them.
				foreach (var filterGroup in query.Where(fg => fg.Count < 6))
					filterGroup.Add(new Filter("name", "CONTAINS_TOKEN", name));
			}

			if (search.Places != null && search.Places.Any(p => !string.IsNullOrEmpty(p)))
			{
				var place = string.Join(" ", search.Places);
				foreach (var filterGroup in query.Where(fg => fg.Count < 6))
					filterGroup.Add(new Filter("city", "CONTAINS_TOKEN", place));
			}

			if (search.Others != null && search.Others.Any(w => !string.IsNullOrEmpty(w)))
			{
				var words = string.Join(" ", search.Others);
				// ToArray snapshots the groups before new ones are appended. Each group forks: the
				// copy matches the words in website, the original in description. Example: a seed
				// group with name "Acme" and words "tools" becomes [name, description] plus
				// [website, name].
				foreach (var filterGroup in query.Where(fg => fg.Count < 6).ToArray())
				{
					var newFilterGroup = new FilterGroup(new Filter("website", "CONTAINS_TOKEN", words));
					
					foreach (var newFilter in filterGroup.Filters)
						newFilterGroup.Add(new Filter(newFilter.PropertyName, newFilter.Operator, newFilter.Value));

					query.Add(newFilterGroup);
					filterGroup.Add(new Filter("description", "CONTAINS_TOKEN", words));
				}
			}

			return query;
		}
	}
}
