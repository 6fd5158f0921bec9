/*
 * Maps a company between the API's JSON shape and the add-in's address book fields. Deserialized
 * API replies are read through GetABFields. The AddressBookRecord constructor builds the outgoing
 * shape for adding a company. MatchesSearchParameters filters fetched companies locally against
 * search terms. The Id is stored through SetId on the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Teamleader.Api
{
   public class CompanyEntity : CrmEntity
   {
      /// <summary>
      /// Write-only, so Json.NET fills it on deserialization but never writes it when serializing.
      /// </summary>
      public string Id { set => SetId(value); }

      public Address PrimaryAddress { get; set; }

      public string Name { get; set; }

      public EmailAddress[] Emails { get; set; }

      public Telephone[] Telephones { get; set; }

      public string[] Tags { get; set; }

      public string Website { get; set; }

      public string WebUrl { get; set; }

      public string Remarks { get; set; }

      public object[] CustomFields { get; set; }

	  public TypedAddress[] Addresses { get; set; }

      /// <summary>
      /// Takes the first "primary" email, the first "phone" number and the first tag as the contact
      /// type. Address fields are added only when an id is set. PrimaryAddress is preferred, then
      /// the Addresses entry typed "primary".
      /// </summary>
      public override IEnumerable<AddressBookField> GetABFields()
      {
         var fields = new List<AddressBookField>
            {
               new AddressBookField(AddressBookFieldDescriptor.CompanyName, Name),
               new AddressBookField(AddressBookFieldDescriptor.Email, Emails?.FirstOrDefault(e => e.Type == "primary")?.Email),
               new AddressBookField(AddressBookFieldDescriptor.Website, Website),
               new AddressBookField(AddressBookFieldDescriptor.Notes, Remarks),
               new AddressBookField(AddressBookFieldDescriptor.ContactType, Tags?.FirstOrDefault()),
               new AddressBookField(AddressBookFieldDescriptor.Phone, Telephones?.FirstOrDefault(t => t.Type == "phone")?.Number)
            };

         if (!String.IsNullOrEmpty(GetId()))
         {
            var address = PrimaryAddress ?? Addresses?.FirstOrDefault(a => a.Type == "primary")?.Address;
            if (address != null)
            {
               fields.AddRange(new[]
               {
                  new AddressBookField(AddressBookFieldDescriptor.Street, address.Line1),
                  new AddressBookField(AddressBookFieldDescriptor.City, address.City),
                  new AddressBookField(AddressBookFieldDescriptor.State, address.AreaLevelTwo),
                  new AddressBookField(AddressBookFieldDescriptor.PostalCode, address.PostalCode),
                  new AddressBookField(AddressBookFieldDescriptor.Country, address.Country)
               });
            }
         }

         return fields;
      }

      internal CompanyEntity() { }

      /// <summary>
      /// An address object is created only if at least one address part is non-empty. Each part
      /// goes through NullIfEmpty, and the phone number goes through FixTel.
      /// </summary>
      internal CompanyEntity(AddressBookRecord record)
      {
         SetId(record.Id);
         if (!String.IsNullOrEmpty(record.Street) ||
             !String.IsNullOrEmpty(record.City) ||
             !String.IsNullOrEmpty(record.State) ||
             !String.IsNullOrEmpty(record.PostalCode) ||
             !String.IsNullOrEmpty(record.Country))
         {
            PrimaryAddress = new Address
            {
               Line1 = record.Street.NullIfEmpty(),
               City = record.City.NullIfEmpty(),
               AreaLevelTwo = record.State.NullIfEmpty(),
               PostalCode = record.PostalCode.NullIfEmpty(),
               Country = record.Country.NullIfEmpty()
            };
         }
         Name = record.CompanyName;
         // The name check runs after the address is built but before tags, email, phone, website
         // and remarks are set.
         if (String.IsNullOrEmpty(Name))
            throw new ArgumentException($"A value for '{AddressBookFieldDescriptor.CompanyName.Name}' is required.");
         if (!String.IsNullOrEmpty(record.ContactType))
            Tags = new[] { record.ContactType };
         if (!String.IsNullOrEmpty(record.Email))
            Emails = new[] { new EmailAddress { Type = "primary", Email = record.Email } };
         var phone = record.GetValue<String>(AddressBookFieldDescriptor.Phone);
         if (!String.IsNullOrEmpty(phone))
         {
	         Telephones = new[] {new Telephone {Number = TeamleaderAddin.FixTel(phone), Type = "phone"}};
         }
         Website = record.Website.NullIfEmpty();
         Remarks = record.Notes.NullIfEmpty();
      }

      /// <summary>
      /// Every given criterion must hold, and empty criteria are skipped. Email and name use
      /// case-insensitive substring matching. Phone numbers are parsed in the search's formatting
      /// area and compared loosely.
      /// </summary>
      internal bool MatchesSearchParameters(SearchParameters search)
      {
         if (!String.IsNullOrEmpty(search.EmailAddress))
         {
            if (Emails?.Any(e => e.Email.Contains(search.EmailAddress, StringComparison.OrdinalIgnoreCase)) != true) return false;
         }

         if (!String.IsNullOrEmpty(search.TelephoneNumber?.SearchDigits))
         {
	         if (Telephones?.Any(t => IXRIRIX.Common.Localization.AreaProvider.Default.CreateNumber(t.Number, search.TelephoneNumber.FormattingArea).Equals(search.TelephoneNumber, IXRIRIX.Common.Localization.PhoneNumber.CompareType.Loose)) != true) return false;
         }

         // Name parts are joined and matched as one phrase: ["Acme", "Ltd"] requires "Acme Ltd" to
         // appear within Name.
         var name = String.Join(" ", search.Names?.Where(n => !String.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>()).Trim();
         if (!String.IsNullOrEmpty(name) && !Name.Contains(name, StringComparison.OrdinalIgnoreCase)) return false;

         // Each place must appear in the city, area, street line or postal code. The country is
         // not checked.
         foreach (var place in search.Places?.Where(p => !String.IsNullOrWhiteSpace(p)) ?? Enumerable.Empty<string>())
         {
            if (PrimaryAddress?.City?.Contains(place, StringComparison.OrdinalIgnoreCase) != true &&
                PrimaryAddress?.AreaLevelTwo?.Contains(place, StringComparison.OrdinalIgnoreCase) != true &&
                PrimaryAddress?.Line1?.Contains(place, StringComparison.OrdinalIgnoreCase) != true &&
                PrimaryAddress?.PostalCode?.Contains(place, StringComparison.OrdinalIgnoreCase) != true) return false;
         }

         var others = search.Others?.Where(o => !String.IsNullOrWhiteSpace(o)) ?? Enumerable.Empty<string>();
         // Tags are split into words before the match. Tags ["Key Account"] give "Key" and
         // "Account", so Others ["key"] passes under the ignore-case ContainsAll.
         var tags = (Tags ?? Enumerable.Empty<string>()).SelectMany(t => t.Split(' '));
         if (others.Any() && !tags.ContainsAll(others, StringComparison.OrdinalIgnoreCase)) return false;

         return true;
      }
   }
}
