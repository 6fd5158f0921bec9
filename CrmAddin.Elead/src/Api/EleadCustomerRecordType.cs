/*
 * Converts between customer JSON and the host's AddressBookRecord, and runs customer searches.
 * CreateAddressBookRecord builds a display name from the first and last name, falling back to the
 * email, then the best-ranked phone, then "Customer <id>". GetJsonFromAddressBookRecord writes
 * edited fields back into the JSON kept on the record and ranks phone entries the same way.
 * SearchAsync reads a free-text phrase as a name, an email or a phone number, and tries other
 * readings when the first search finds nothing. EleadAddin.Save calls EnsureRequiredFieldsAreSet
 * before converting a new record.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Linq;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Elead.Api
{
   internal class EleadCustomerRecordType : AddressBookRecordType
   {
      public EleadCustomerRecordType(EleadAddin addin) : base(addin, "Customer", typesPlural: "Customers", supportsShowRecord: true, supportsCreate: true)
      {
      }

      /// <summary>
      /// Hides the base Addin with the concrete type so SearchAsync can reach Client.
      /// </summary>
      private new EleadAddin Addin => (EleadAddin)base.Addin;

      private AddressBookRecord CreateAddressBookRecord(JToken customerJson)
      {
         string id = (string)customerJson["id"];
         // A missing part leaves only the separating space, which Trim removes. A last name of
         // "Smith" alone gives "Smith", and no name parts give "", which takes the fallbacks
         // below.
         var name = $"{((string)customerJson["firstName"]).ToNullIfEmpty()} {((string) customerJson["lastName"]).ToNullIfEmpty()}".Trim();
         if(name.None())
         {
            if (((string)customerJson["email"]).ToNullIfEmpty() != null)
            {
               name = (string)customerJson["email"];
            }
            else
            {
               string phone;
               // Each phones entry is an object with one property: its name is the preference and
               // its value holds the number parts. Single() throws if an entry has zero or several
               // properties.
               var phones = customerJson["phones"];
               if(phones == null || phones.HasValues == false)
               {
                  name = "Customer " + id;
               }else
               {
                  // Entries whose areaCode has three characters come first, then entries are
                  // ordered by preference name. The value joins countryCode, areaCode, exchange,
                  // subscriber and subscriberExt (string tokens only) and keeps only digits and
                  // 'x'. For example, areaCode "555", exchange "123" and subscriber "4567" give
                  // "5551234567".
                  phone = phones
                     .Values<JObject>()
                     .Select(p =>
                     {
                        var kp = p.Properties().Single();
                        return (PhonePreference: kp.Name, HasAreaCode: ((string)kp.Value["areaCode"])?.Length == 3, Value: Regex.Replace(new[] { kp.Value["countryCode"], kp.Value["areaCode"], kp.Value["exchange"], kp.Value["subscriber"], kp.Value["subscriberExt"] }.Where(el => el != null && el.Type == JTokenType.String).Cast<JValue>().Select(jv => jv.ToString()).JoinString(separator: null), @"[^0-9x]+", ""));
                     })
                     .OrderByDescending(t => t.HasAreaCode)
                     .ThenBy(t => t.PhonePreference)
                     .Select(t => t.Value)
                     .First();
                  name = phone;
               }
            }
         }
         // For example, the name "Smith" and id 42 give "Smith (42)".
         var displayText = $"{name} ({id})";
         // The customer JSON is stored on the record, and GetJsonFromAddressBookRecord later reads
         // it back as OriginalValue to apply edits.
         return new AddressBookRecord(id, displayText, "", "", this, customerJson, displayText);
      }

      public AddressBookRecord GetAddressBookRecordFromJson(JObject customerJson)
      {
         return CreateAddressBookRecord(customerJson);
      }

      /// <summary>
      /// Writes into the JSON held as the record's OriginalValue and returns it, so fields the
      /// record does not expose keep their values.
      /// </summary>
      public JObject GetJsonFromAddressBookRecord(AddressBookRecord addressBookRecord)
      {
         if (addressBookRecord is null)
         {
            throw new ArgumentNullException(nameof(addressBookRecord));
         }
         var ov = (JObject)addressBookRecord.OriginalValue;
         ov["firstName"] = addressBookRecord.FirstName;
         ov["lastName"] = addressBookRecord.LastName;
         // Without phone entries no formatted number is written. The ranking matches the display
         // name, so the formatted number goes to the entry that is shown.
         var phone = ov["phones"]?
            .Values<JObject>()
            .Select(p =>
            {
               var kp = p.Properties().Single();
               return (PhonePreference: kp.Name, HasAreaCode: ((string)kp.Value["areaCode"])?.Length == 3, Value: kp.Value);
            })
            .OrderByDescending(t => t.HasAreaCode)
            .ThenBy(t => t.PhonePreference)
            .Select(t => t.Value)
            .FirstOrDefault();
         if (phone != null)
         {
            phone["formattedNumber"] = addressBookRecord.Phone;
         }
         
         // Email is written only when non-blank, so a blank field leaves any existing email in the
         // JSON.
         if(String.IsNullOrWhiteSpace(addressBookRecord.Email) == false)
         {
            ov["email"] = addressBookRecord.Email;
         }
         return ov;
      }

      /// <summary>
      /// Throws when the last name is missing, or when phone, telephone and email are all blank. A
      /// missing first name is set to "Unknown" on the record itself, so the change is visible to
      /// the caller.
      /// </summary>
      public void EnsureRequiredFieldsAreSet(AddressBookRecord addressBookRecord)
      {
         if (addressBookRecord is null)
         {
            throw new ArgumentNullException(nameof(addressBookRecord));
         }

         if (String.IsNullOrEmpty(addressBookRecord.LastName))
         {
            throw new CrmAddinException("Last name is required.");
         }
         if(string.IsNullOrEmpty(addressBookRecord.FirstName))
         {
            addressBookRecord.FirstName = "Unknown";
         }
         if(String.IsNullOrWhiteSpace(addressBookRecord.Telephone) 
            && String.IsNullOrWhiteSpace(addressBookRecord.Phone) 
            && String.IsNullOrWhiteSpace(addressBookRecord.Email))
         {
            throw new CrmAddinException("Contact must have Phone, Telephone Number, or Email.");
         }
      }

      public override async Task<AddressBookRecord[]> SearchAsync(SearchParameters searchParameters, CancellationToken cancellationToken, IProgress<ProgressAmount> progress)
      {
         if(searchParameters?.SearchPhrase == null)
         {
            return Array.Empty<AddressBookRecord>();
         }

         // A null phrase or null parameters return no records before any request is made.
         var trimmed = searchParameters.SearchPhrase.Trim();
         string firstName;
         string lastName;
         string phoneNumber;
         string emailAddress;
         // A comma means "last, first": the text after the last comma is the first name (null if
         // blank) and everything before it is the last name. For example, "Smith, Jo" gives last
         // name "Smith" and first name "Jo".
         if(trimmed.Contains(","))
         {
            phoneNumber = null;
            emailAddress = null;
            firstName = string.IsNullOrWhiteSpace(trimmed.Substring(startIndex: trimmed.LastIndexOf(',') + 1) )
               ? null
               : trimmed.Substring(startIndex: trimmed.LastIndexOf(',') + 1 ).Trim();
            lastName = trimmed.Substring(0, trimmed.LastIndexOf(','));
         }
         else
         {
            firstName = null;
            // Without a comma, the whole phrase is an email if it contains "@", otherwise a phone
            // number.
            emailAddress = trimmed.Contains("@") 
               ? trimmed
               : null;
            phoneNumber = emailAddress != null
               ? null
               : trimmed;
            lastName = firstName = null;
         }

         // Every call asks for page 0 with 15 per page, so only the first page of matches is ever
         // shown.
         const int pageSize = 15;
         var customersResult = await Addin.Client.SearchCustomersAsync(firstName, lastName, phoneNumber, emailAddress, 0, pageSize).ConfigureAwait(false);
         JToken results;
         string resultKey;
         // The retries run only when the first search found nothing and no last name was parsed,
         // which means the phrase had no comma.
         if (!customersResult.TryGetValue(resultKey = "customers", out results) || !results.HasValues)
         {
            
            if(lastName == null)
            {
               if (phoneNumber == null && emailAddress == null)
               {
                  return Array.Empty<AddressBookRecord>();
               }
               else if(phoneNumber == null || phoneNumber.All(char.IsDigit))
               {
                  return Array.Empty<AddressBookRecord>();
               }
               firstName = null;
               // Second try: the whole phrase as the last name. emailAddress is always null on
               // this path.
               lastName ??= trimmed;
               customersResult = await Addin.Client.SearchCustomersAsync(firstName, lastName, null, emailAddress, 0, pageSize).ConfigureAwait(false);
               // Third try, only when a space follows the first character. The text after the last
               // space becomes the first name and the rest the last name; for example, "Van Dyke
               // Jo" gives last name "Van Dyke" and first name "Jo".
               if((!customersResult.TryGetValue(resultKey = "customers", out results) || !results.HasValues) && trimmed.LastIndexOf(' ') > 0)
               {
                  firstName = string.IsNullOrWhiteSpace(trimmed.Substring(startIndex: trimmed.LastIndexOf(' ') + 1))
                     ? null
                     : trimmed.Substring(startIndex: trimmed.LastIndexOf(' ') + 1).Trim();
                  lastName = trimmed.Substring(0, trimmed.LastIndexOf(' '));

                  customersResult = await Addin.Client.SearchCustomersAsync(firstName, lastName, null, emailAddress, 0, pageSize).ConfigureAwait(false);
               }
            }
         }
         if (!customersResult.TryGetValue(resultKey = "customers", out results) || !results.HasValues)
         {
            return Array.Empty<AddressBookRecord>();
         }
         int i = 0;

         // The array is sized from the results count, and each customer is converted in response
         // order.
         var arrRetval = new AddressBookRecord[results.Value<JArray>().Count];
         foreach(var customerJson in results)
         {
            arrRetval[i++] = CreateAddressBookRecord(customerJson);
         }
         return arrRetval;
      }
   }
}
