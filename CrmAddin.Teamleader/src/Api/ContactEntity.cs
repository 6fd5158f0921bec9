/*
 * Holds a CRM contact and converts it to and from address book fields. GetABFields flattens the
 * first tag, the primary email, the first phone and mobile numbers, the first company relation and
 * the primary address into fields. The company name comes from RelatedCompanies, so
 * SetRelatedCompaniesInfo must run before GetABFields whenever Companies is non-empty.
 * MatchesSearchParameters rejects a contact as soon as any given criterion fails. The
 * AddressBookRecord constructor goes the other way: it requires a last name and turns empty values
 * into nulls or omits them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.IO;
using IXRIRIX.Common.Localization;

namespace CrmAddin.Teamleader.Api
{
	public class ContactEntity : CrmEntity
	{
		/// <summary>
		/// Write-only; the value is stored through SetId and read back with GetId.
		/// </summary>
		public string Id { set => SetId(value); }

		public Address PrimaryAddress { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string[] Tags { get; set; }

		public EmailAddress[] Emails { get; set; }

		public Telephone[] Telephones { get; set; }

		public string Website { get; set; }

		public string WebUrl { get; set; }

		public string Remarks { get; set; }

		public object[] CustomFields { get; set; }

		public TypedAddress[] Addresses { get; set; }

		public CompanyRelation[] Companies { get; set; }

		/// <summary>
		/// Keyed by company id; it stays null until SetRelatedCompaniesInfo is called.
		/// </summary>
		internal Dictionary<string, CompanyEntity> RelatedCompanies { get; private set; }

		internal void SetRelatedCompaniesInfo(CompanyEntity[] relatedCompanies)
		{
			// ToDictionary throws if two companies share an id or an id is null.
			RelatedCompanies = relatedCompanies.ToDictionary(c => c.GetId(), c => c);
		}

		public override IEnumerable<AddressBookField> GetABFields()
		{
			var r = new List<AddressBookField>
				{
					new AddressBookField(AddressBookFieldDescriptor.FirstName, FirstName),
					new AddressBookField(AddressBookFieldDescriptor.LastName, LastName),
					new AddressBookField(AddressBookFieldDescriptor.ContactType, Tags?.FirstOrDefault()),
					new AddressBookField(AddressBookFieldDescriptor.Email, Emails?.FirstOrDefault(e => e.Type == "primary")?.Email),
					new AddressBookField(AddressBookFieldDescriptor.Phone, Telephones?.FirstOrDefault(t => t.Type == "phone")?.Number),
					new AddressBookField(MobileDescriptor, Telephones?.FirstOrDefault(t => t.Type == "mobile")?.Number),
					new AddressBookField(AddressBookFieldDescriptor.Website, Website),
					new AddressBookField(AddressBookFieldDescriptor.Notes, Remarks),
				};

			string companyName = null;
			string jobTitle = null;
			// Only the first relation is used. The job title is kept even when that company is
			// absent from RelatedCompanies, in which case the company name stays null.
			if (Companies?.Length > 0)
			{
				jobTitle = Companies[0].Position;

				if (RelatedCompanies.TryGetValue(Companies[0].Company.Id, out var company))
					companyName = company.Name;
			}

			r.Add(new AddressBookField(AddressBookFieldDescriptor.CompanyName, companyName));
			r.Add(new AddressBookField(AddressBookFieldDescriptor.JobTitle, jobTitle));

			// Address fields are emitted only when the contact has an id.
			if (!string.IsNullOrEmpty(GetId()))
			{
				// PrimaryAddress takes precedence over an entry of Addresses typed "primary".
				if ((PrimaryAddress ?? Addresses?.FirstOrDefault(a => a.Type == "primary")?.Address) is Address address)
				{
					r.AddRange(new[]
					{
						new AddressBookField(AddressBookFieldDescriptor.Street, address.Line1),
						new AddressBookField(AddressBookFieldDescriptor.City, address.City),
						new AddressBookField(AddressBookFieldDescriptor.State, address.AreaLevelTwo),
						new AddressBookField(AddressBookFieldDescriptor.PostalCode, address.PostalCode),
						new AddressBookField(AddressBookFieldDescriptor.Country, address.Country),
					});
				}
			}
			return r;
		}

		internal bool MatchesSearchParameters(SearchParameters search)
		{
			if (!string.IsNullOrEmpty(search.EmailAddress) && !Emails.Any(e => e.Email.Contains(search.EmailAddress, StringComparison.OrdinalIgnoreCase)))
				return false;

			// Each stored number is parsed in the search number's formatting area and then
			// compared by search digits.
			if (!string.IsNullOrEmpty(search.TelephoneNumber?.SearchDigits) && !Telephones.Any(t => AreaProvider.Default.CreateNumber(t.Number, search.TelephoneNumber.FormattingArea).Equals(search.TelephoneNumber, PhoneNumber.CompareType.SearchDigits)))
				return false;

			// Blank names are skipped: Names {"Ann", " ", "Lee"} gives "Ann Lee", which must occur
			// within "FirstName LastName".
			string givenFullName = string.Join(" ", search.Names?.Where(n => !string.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>()).Trim();

			if (!string.IsNullOrEmpty(givenFullName) && !(FirstName + " " + LastName).Contains(givenFullName, StringComparison.OrdinalIgnoreCase))
				return false;

			foreach (string givenPlace in search.Places?.Where(p => !string.IsNullOrWhiteSpace(p)) ?? Enumerable.Empty<string>())
			{
				if (PrimaryAddress?.City?.Contains(givenPlace, StringComparison.OrdinalIgnoreCase) != true
					&& PrimaryAddress?.AreaLevelTwo?.Contains(givenPlace, StringComparison.OrdinalIgnoreCase) != true
					&& PrimaryAddress?.Line1?.Contains(givenPlace, StringComparison.OrdinalIgnoreCase) != true
					&& PrimaryAddress?.PostalCode?.Contains(givenPlace, StringComparison.OrdinalIgnoreCase) != true)
				{
					return false;
				}
			}

			var givenWords = search.Others?.Where(o => !string.IsNullOrWhiteSpace(o)) ?? Enumerable.Empty<string>();
			// Tags are split on spaces, and every given word must be among those words, checked
			// with ContainsAll ignoring case.
			var words = Tags?.SelectMany(t => t.Split(' ')) ?? Enumerable.Empty<string>();

			if (givenWords.Any() && !words.ContainsAll(givenWords, StringComparison.OrdinalIgnoreCase))
				return false;

			return true;
		}

		internal ContactEntity()
		{
		}

		internal ContactEntity(AddressBookRecord record)
		{
			SetId(record.Id);

			// An Address object is created only if at least one address part is non-empty; empty
			// parts inside it become null.
			if (!string.IsNullOrEmpty(record.Street) || !string.IsNullOrEmpty(record.City) || !string.IsNullOrEmpty(record.State) || !string.IsNullOrEmpty(record.PostalCode) || !string.IsNullOrEmpty(record.Country))
			{
				PrimaryAddress = new Address
				{
					Line1        = record.Street.NullIfEmpty(),
					City         = record.City.NullIfEmpty(),
					AreaLevelTwo = record.State.NullIfEmpty(),
					PostalCode   = record.PostalCode.NullIfEmpty(),
					Country      = record.Country.NullIfEmpty(),
				};
			}

			FirstName = record.FirstName.NullIfEmpty();

			// A missing last name throws ArgumentException, so a record without one cannot become
			// a contact.
			LastName = record.LastName;
			if (string.IsNullOrEmpty(LastName))
				throw new ArgumentException("A value for '" + AddressBookFieldDescriptor.LastName.Name + "' is required.");

			if (!string.IsNullOrEmpty(record.ContactType))
				Tags = new[] { record.ContactType };

			if (!string.IsNullOrEmpty(record.Email))
				Emails = new[] { new EmailAddress { Type = "primary", Email = record.Email } };

			// Both numbers go through FixTel, and empty results are dropped; if none remain,
			// Telephones is set to null rather than left as an empty array.
			Telephones = new[]
			{
				new Telephone { Number = TeamleaderAddin.FixTel(record.GetValue<string>(AddressBookFieldDescriptor.Phone)), Type = "phone" },
				new Telephone { Number = TeamleaderAddin.FixTel(record.GetValue<string>(MobileDescriptor)), Type = "mobile" },
			}.Where(t => !string.IsNullOrEmpty(t.Number)).ToArray();

			if (Telephones.Length == 0)
				Telephones = null;

			Website = record.Website.NullIfEmpty();
			Remarks = record.Notes.NullIfEmpty();
		}

		/// <summary>
		/// Derived from the Phone descriptor through ButWithName("Mobile"); it is used both to read
		/// and to write the mobile number.
		/// </summary>
		private static AddressBookFieldDescriptor MobileDescriptor { get; } = AddressBookFieldDescriptor.Phone.ButWithName("Mobile");
	}
}
