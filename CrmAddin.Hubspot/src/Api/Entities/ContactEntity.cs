/*
 * Maps contact records between HubSpot properties and address-book fields, and builds the filter
 * groups for a contact search. Each group is one alternative match, and every search term is added
 * to each group that holds fewer than six filters. Phone input seeds several groups; otherwise a
 * single empty group is the starting point. Names and free words fork every group into two
 * alternatives, so the group count can double at each of those steps. The order of the steps
 * matters, because filters added earlier are copied into the forks.
 */
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Hubspot.Api.RelatedEntities;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using CrmAddin.Hubspot.Api.Types;

namespace CrmAddin.Hubspot.Api.Entities
{
	internal class ContactEntity : HubspotEntity
	{
		private static readonly string[] NameFields = { "firstname", "lastname" };

		/// <summary>
		/// Related record types leave out the contacts entity. The two name properties map together
		/// onto the contact name. Each caller-supplied phone property is appended with Union, which
		/// drops mappings equal to ones already listed.
		/// </summary>
		internal ContactEntity(HubspotAddin addin, IEnumerable<Property> phoneProps) 
			: base(addin, new AddressBookRecordType(addin, "Contacts", "Contact", true, false, addin.AllRelatedEntities.Where(e => !(e is RelatedContacts)).Select(e => e.RecordType).ToArray(), false),
				"contacts", "contact", "lastmodifieddate", new[]
			{
				new PropertyMap("phone", AddressBookFieldDescriptor.Phone),
				new PropertyMap("mobilephone", AddressBookFieldDescriptor.Phone.ButWithName("Mobile")),
				new PropertyMap("company", AddressBookFieldDescriptor.CompanyName),
				new PropertyMap(NameFields, AddressBookFieldDescriptor.ContactName),
				new PropertyMap("associatedcompanyid", new AddressBookFieldDescriptor("associatedcompanyid", IXRIRIX.Common.CrmAddin.FieldType.Text, IXRIRIX.Common.CrmAddin.FieldWellKnownName.Custom, "Associated Company Id", int.MaxValue), true),
				new PropertyMap("email", AddressBookFieldDescriptor.Email),
				new PropertyMap("jobtitle", AddressBookFieldDescriptor.JobTitle), 
				new PropertyMap("message", AddressBookFieldDescriptor.Notes),
				new PropertyMap("website", AddressBookFieldDescriptor.Website),
				new PropertyMap("address", AddressBookFieldDescriptor.Street),
				new PropertyMap("city", AddressBookFieldDescriptor.City),
				new PropertyMap("state", AddressBookFieldDescriptor.State),
				new PropertyMap("zip", AddressBookFieldDescriptor.PostalCode),
				new PropertyMap("country", AddressBookFieldDescriptor.Country),
			}.Union(phoneProps.Select(p => new PropertyMap(p.Name, AddressBookFieldDescriptor.Phone.ButWithName(p.Label))))) { }

		internal override IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search)
		{
			var query = new List<FilterGroup>();

			if (search.TelephoneNumber != null)
			{
				// Area code plus remainder, e.g. "020" + "7946000". When both are missing or
				// empty, the raw Tel string is matched against phone and mobilephone instead of
				// the calculated searchable fields.
				var searchTel = search.TelephoneNumber.Area?.Code + search.TelephoneNumber.Remainder;
				if (string.IsNullOrEmpty(searchTel))
				{
					searchTel = search.TelephoneNumber.Tel;

					query.Add(new FilterGroup(new Filter("phone", "CONTAINS_TOKEN", searchTel)));
					query.Add(new FilterGroup(new Filter("mobilephone", "CONTAINS_TOKEN", searchTel)));
				}
				else
				{
					query.Add(new FilterGroup(new Filter("hs_searchable_calculated_phone_number", "CONTAINS_TOKEN", searchTel)));
					query.Add(new FilterGroup(new Filter("hs_searchable_calculated_mobile_number", "CONTAINS_TOKEN", searchTel)));
				}

				// The base class's phone groups for phone and mobilephone are appended as further
				// alternatives.
				foreach (var filterGroup in GetPhoneSearchFilters(search.TelephoneNumber, "phone", "mobilephone"))
					query.Add(filterGroup);
			}
			else
				query.Add(new FilterGroup(Enumerable.Empty<Filter>()));


			// Email joins every group with room, so each alternative must also match the address.
			if (!string.IsNullOrEmpty(search.EmailAddress))
				foreach (var filterGroup in query.Where(fg => fg.Count < 6))
					filterGroup.Add(new Filter("email", "CONTAINS_TOKEN", search.EmailAddress));

			if (search.Names != null && search.Names.Any(n => !string.IsNullOrEmpty(n)))
			{
				// Each group is forked to try both name orders. For Names ["John", "Smith"] and a
				// seed group, the original gets firstname John and lastname Smith, while the copy
				// gets lastname John and firstname Smith. A single name yields a firstname-only
				// group and a lastname-only group.
				var firstOrFullName = search.Names.Where(n => !string.IsNullOrEmpty(n)).FirstOrDefault();
				var remainingNames = string.Join(" ", search.Names.Where(n => !string.IsNullOrEmpty(n)).Skip(1));

				foreach (var filterGroup in query.Where(fg => fg.Count < 6).ToArray())
				{
					var newFilterGroup = new FilterGroup(new Filter("lastname", "CONTAINS_TOKEN", firstOrFullName));
					foreach (var newFilter in filterGroup.Filters)
					{
						newFilterGroup.Add(new Filter(newFilter.PropertyName, newFilter.Operator, newFilter.Value));
						if (newFilterGroup.Count == 6)
							break;
					}

					if (newFilterGroup.Count < 6 && !string.IsNullOrEmpty(remainingNames))
						newFilterGroup.Add(new Filter("firstname", "CONTAINS_TOKEN", remainingNames));

					query.Add(newFilterGroup);

					filterGroup.Add(new Filter("firstname", "CONTAINS_TOKEN", firstOrFullName));
					if (filterGroup.Count < 6 && !string.IsNullOrEmpty(remainingNames))
						filterGroup.Add(new Filter("lastname", "CONTAINS_TOKEN", remainingNames));
				}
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
				// This is the same fork as for companies, except that message rather than
				// description holds the words on the original group.
				foreach (var filterGroup in query.Where(fg => fg.Count < 6).ToArray())
				{
					var newFilterGroup = new FilterGroup(new Filter("website", "CONTAINS_TOKEN", words));
					
					foreach (var newFilter in filterGroup.Filters)
						newFilterGroup.Add(new Filter(newFilter.PropertyName, newFilter.Operator, newFilter.Value));

					query.Add(newFilterGroup);
					filterGroup.Add(new Filter("message", "CONTAINS_TOKEN", words));
				}
			}

			return query;
		}
	}
}
