/*
 * Turns SearchParameters into one Exchange Web Services search filter. The filter AND-combines a
 * restriction to contact item classes with one condition for each criterion that is supplied: item
 * id, phone, each name, and email. Phone matching compares only the last two search digits against
 * many phone properties, so it yields a broad set of candidate contacts.
 */
using Microsoft.Exchange.WebServices.Data;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;

namespace CrmAddin.Exchange
{
	public static class SearchParametersExtensions
	{
		public static SearchFilter BuildFilter(this SearchParameters sp)
		{
			// Every added group must hold; if no criteria are supplied, the filter only limits
			// results to the two contact item classes.
			SearchFilter.SearchFilterCollection searchFilters = new SearchFilter.SearchFilterCollection(LogicalOperator.And);

			//search only contacts
			searchFilters.Add(new SearchFilter.SearchFilterCollection(LogicalOperator.Or,
				new SearchFilter.IsEqualTo(ItemSchema.ItemClass, "IPM.Contact"),
				new SearchFilter.IsEqualTo(ItemSchema.ItemClass, "IPM.Contact.OLContacts")
				));

			//search by ID
			if (!sp.Id.IsNullOrEmpty())
			{
				searchFilters.Add(new SearchFilter.IsEqualTo(ItemSchema.Id, sp.Id));
			}

			//search by primary phone
			if (sp.TelephoneNumber != null)
			{
				// For example, SearchDigits "5551234" gives "34", so any contact with a phone
				// containing "34" passes this condition.
				string lastTwoDigits = GetLastTwoDigits(sp.TelephoneNumber);

				// A contact passes if any one of these phone properties contains the digits.
				searchFilters.Add(new SearchFilter.SearchFilterCollection(LogicalOperator.Or,
					new SearchFilter.ContainsSubstring(ContactSchema.BusinessPhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.BusinessPhone2, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.Callback, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.CarPhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.CompanyMainPhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.HomePhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.HomePhone2, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.MobilePhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.OtherFax, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.OtherTelephone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.Pager, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.BusinessFax, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.HomeFax, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.PrimaryPhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.RadioPhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.TtyTddPhone, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.Isdn, lastTwoDigits),
					new SearchFilter.ContainsSubstring(ContactSchema.Telex, lastTwoDigits)));
			}


			//search by name
			var names = sp.Names.SelectNonEmptyAndTrim();
			if (names.Any())
			{
				// Each name becomes its own AND-ed group, so every name must appear somewhere;
				// names "Ann" and "Smith" match a contact whose given name is Ann and surname is
				// Smith.
				foreach (string name in names)
				{
					searchFilters.Add(new SearchFilter.SearchFilterCollection(LogicalOperator.Or,
						new SearchFilter.ContainsSubstring(ContactSchema.GivenName, name),
						new SearchFilter.ContainsSubstring(ContactSchema.Surname, name),
						new SearchFilter.ContainsSubstring(ContactSchema.CompanyName, name)));
				}
			}

			//search by emails
			if (!sp.EmailAddress.IsNullOrEmpty())
			{
				// Only the first email slot is searched, by substring, so addresses in the second
				// or third slot are not found.
				searchFilters.Add(new SearchFilter.ContainsSubstring(ContactSchema.EmailAddress1, sp.EmailAddress));
			}

			return searchFilters;
		}

		private static string GetLastTwoDigits(PhoneNumber telephoneNumber)
		{
			string digits = telephoneNumber.SearchDigits;
			// Digit strings of two characters or fewer are returned whole, for example "7" stays
			// "7".
			if (digits.Length > 2)
				return digits.Substring(digits.Length - 2, 2);
			return digits;
		}
	}
}
