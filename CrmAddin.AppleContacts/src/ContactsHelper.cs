/*
 * Maps contacts from the Apple Contacts framework into the add-in's AddressBookRecord shape,
 * searches a CNContactStore, and obtains a store the user has authorized. Callers first await
 * CreateAuthorizedStore, then pass that store to GetAddressBookRecords, then convert each returned
 * CNContact with ContactToAddressBookRecord. Both the fetched keys and the conversion depend on
 * the same picture flag: ImageData is fetched only when SearchParameters.WithPictures is set. The
 * static lock and the message-box flag are shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contacts;
using AppKit;
using Foundation;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;

namespace CrmAddin.AppleContacts;

public static class ContactsHelper
{
    /// <summary>
    /// Adapts a CNContact to ISearchable. Emails, phones and names are indexed, while places and
    /// others are always empty.
    /// </summary>
    private sealed class CNContactSearchable : ISearchable
    {
        private readonly CNContact _contact;

        public CNContactSearchable(CNContact contact)
        {
            _contact = contact;
        }

        public string Id => _contact.Identifier;

        public IEnumerable<string> EmailsIndex => _contact.EmailAddresses.ToEnumerableWithNullCheck().Select(s => s.Value.ToString());

        /// <summary>
        /// Phone values go through RemoveSpaces, the same normalization ContactToAddressBookRecord
        /// applies to phone field values, so indexed phones and record values compare in the same
        /// form.
        /// </summary>
        public IEnumerable<string> TelephonesIndex => _contact.PhoneNumbers.ToEnumerableWithNullCheck().Select(s => s.Value.StringValue.ToString().RemoveSpaces());

        /// <summary>
        /// The index holds given, family and organization names, with null or empty ones filtered
        /// out.
        /// </summary>
        public IEnumerable<string> NamesIndex => new[] { _contact.GivenName, _contact.FamilyName, _contact.OrganizationName }.WhereIsNotNullOrEmpty();

        public IEnumerable<string> PlacesIndex => Enumerable.Empty<string>();

        public IEnumerable<string> OthersIndex => Enumerable.Empty<string>();
    }

    /// <summary>
    /// Serializes CreateAuthorizedStore so concurrent callers never issue overlapping access
    /// requests or stacked prompts.
    /// </summary>
    private static readonly AsyncLock _overlappingLock = new();
    /// <summary>
    /// Static and never reset in this class, so the denial message and the settings pane appear at
    /// most once per process.
    /// </summary>
    private static bool _messageBoxShown;

    public static AddressBookRecord ContactToAddressBookRecord(CNContact person, AddressBookRecordType type, bool includePhoto)
    {
        // These fixed descriptors are present in every record, even when the contact has no value
        // for them; their values are set below only when non-empty.
        var fields = new List<AddressBookFieldDescriptor>
            {
                AddressBookFieldDescriptor.FirstName,
                AddressBookFieldDescriptor.LastName,
                AddressBookFieldDescriptor.CompanyName,
                AddressBookFieldDescriptor.Department,
                AddressBookFieldDescriptor.Building,
                AddressBookFieldDescriptor.Street,
                AddressBookFieldDescriptor.City,
                AddressBookFieldDescriptor.Country,
                AddressBookFieldDescriptor.PostalCode,
                AddressBookFieldDescriptor.State,
                AddressBookFieldDescriptor.JobTitle,
                AddressBookFieldDescriptor.Website,
                AddressBookFieldDescriptor.Notes,
                AddressBookFieldDescriptor.Picture
            };
        // Each multi-value entry gets its own descriptor, whose id is the value's hash code as a
        // string. The fill loops below recompute that string to find the matching field. Entries
        // with equal hash strings resolve to the first such field.
        fields.AddRange(person.EmailAddresses.Select(ef => AddressBookFieldDescriptor.Email.ButWithName(ef.Label, ef.Value.GetHashCode().ToString())));
        fields.AddRange(person.PhoneNumbers.Select(pf => AddressBookFieldDescriptor.Phone.ButWithName(pf.Label, pf.Value.GetHashCode().ToString())));
        fields.AddRange(person.UrlAddresses.Select(uf => AddressBookFieldDescriptor.Website.ButWithName(uf.Label, uf.Value.GetHashCode().ToString())));
        fields.AddRange(person.PostalAddresses.Select(af => AddressBookFieldDescriptor.Address.ButWithName(af.Label, af.Value.GetHashCode().ToString())));
        var result = new AddressBookRecord(type, person.Identifier, fields.Select(f => new AddressBookField(f)).ToArray());

        // Only the first postal address feeds the discrete Street, City, State, Country and
        // PostalCode fields. Every address still gets its own formatted field in the loop further
        // down.
        var firstPostalAddress = person.PostalAddresses?.FirstOrDefault();

        // Empty strings are skipped, so those fields keep their unset state instead of holding "".
        if (person != null && person.GivenName.Length > 0) result.SetValue(FieldWellKnownName.FirstName, person.GivenName);
        if (person != null && person.FamilyName.Length > 0) result.SetValue(FieldWellKnownName.LastName, person.FamilyName);
        if (person != null && person.OrganizationName.Length > 0) result.SetValue(FieldWellKnownName.CompanyName, person.OrganizationName);
        if (person != null && person.DepartmentName.Length > 0) result.SetValue(FieldWellKnownName.Department, person.DepartmentName);
        if (person != null && person.JobTitle.Length > 0) result.SetValue(FieldWellKnownName.JobTitle, person.JobTitle);
        // Note is guarded by IsKeyAvailable because Contacts throws when a property that was not
        // fetched is read. GetAddressBookRecords does fetch Note.
        if (person != null && person.IsKeyAvailable(CNContactKey.Note) && !string.IsNullOrEmpty(person.Note)) result.SetValue(FieldWellKnownName.Notes, person.Note);
        if (firstPostalAddress != null && firstPostalAddress.Value.Street.Length > 0) result.SetValue(FieldWellKnownName.Street, firstPostalAddress.Value.Street);
        if (firstPostalAddress != null && firstPostalAddress.Value.City.Length > 0) result.SetValue(FieldWellKnownName.City, firstPostalAddress.Value.City);
        if (firstPostalAddress != null && firstPostalAddress.Value.State.Length > 0) result.SetValue(FieldWellKnownName.State, firstPostalAddress.Value.State);
        if (firstPostalAddress != null && firstPostalAddress.Value.Country.Length > 0) result.SetValue(FieldWellKnownName.Country, firstPostalAddress.Value.Country);
        if (firstPostalAddress != null && firstPostalAddress.Value.PostalCode.Length > 0) result.SetValue(FieldWellKnownName.PostalCode, firstPostalAddress.Value.PostalCode);

        // Fills each phone field found by its hash-string id with the number after RemoveSpaces,
        // or "" when the number is empty.
        foreach (var phoneNumber in person.PhoneNumbers)
        {
            var address = result.Fields.FirstOrDefault(f => f.Descriptor.Id.Equals(phoneNumber.Value.GetHashCode().ToString(), StringComparison.Ordinal));
            if (address != null) address.Value = string.IsNullOrEmpty(phoneNumber.Value.StringValue) ? "" : phoneNumber.Value.StringValue.RemoveSpaces();
        }

        foreach (var emailAddress in person.EmailAddresses)
        {
            var address = result.Fields.FirstOrDefault(f => f.Descriptor.Id.Equals(emailAddress.Value.GetHashCode().ToString(), StringComparison.Ordinal));
            if (address != null) address.Value = string.IsNullOrEmpty(emailAddress.Value.ToString()) ? "" : emailAddress.Value.ToString();
        }

        foreach (var webAddress in person.UrlAddresses)
        {
            var address = result.Fields.FirstOrDefault(f => f.Descriptor.Id.Equals(webAddress.Value.GetHashCode().ToString(), StringComparison.Ordinal));
            if (address != null) address.Value = string.IsNullOrEmpty(webAddress.Value?.ToString()) ? "" : webAddress.Value.ToString();
        }

        foreach (var postalAddress in person.PostalAddresses)
        {
            var address = result.Fields.FirstOrDefault(f => f.Descriptor.Id.Equals(postalAddress.Value.GetHashCode().ToString(), StringComparison.Ordinal));
            // Each postal address is rendered as one mailing-style string by the system formatter,
            // with "" used when the value or the formatter result is null.
            if (address != null) address.Value = postalAddress.Value == null ? "" : CNPostalAddressFormatter.GetStringFrom(postalAddress.Value, CNPostalAddressFormatterStyle.MailingAddress) ?? "";
        }

        // The picture requires both the caller's flag and a fetched ImageData key. A contact
        // fetched without ImageData therefore never gets a picture, even when includePhoto is
        // true.
        if (includePhoto && person.IsKeyAvailable(CNContactKey.ImageData) && person.ImageData != null)
        {
            // Create a byte array from the NSData
            var contactImage = new byte[person.ImageData.Length];
            // Copies the native NSData buffer into a managed array of exactly ImageData.Length
            // bytes.
            System.Runtime.InteropServices.Marshal.Copy(person.ImageData.Bytes, contactImage, 0, contactImage.Length);
            // Create an Image from the byte array
            try
            {
                // An unsupported image format only logs a warning. Picture stays unset and the
                // rest of the record is still returned.
                result.SetValue(FieldWellKnownName.Picture, new RawImage(contactImage));
            }
            catch (NotSupportedException ex)
            {
                Logger.Warning($"Unsupported image format for the contact {person.Identifier} ({person.GivenName} {person.FamilyName}): {ex.Message}");
            }
        }

        return result;
    }

    /// <summary>
    /// Collects name, email, id and phone criteria, matches a contact if any criterion hits, and
    /// pages the result with Offset and Count.
    /// </summary>
    public static CNContact[] GetAddressBookRecords(CNContactStore store, SearchParameters p)
    {
        var keysToFetch = new List<NSString>
            {
                CNContactKey.FamilyName,
                CNContactKey.GivenName,
                CNContactKey.OrganizationName,
                CNContactKey.DepartmentName,
                CNContactKey.JobTitle,
                CNContactKey.Note,
                CNContactKey.EmailAddresses,
                CNContactKey.PostalAddresses,
                CNContactKey.UrlAddresses,
                CNContactKey.PhoneNumbers
            };
        // ImageData is added only on request, which keeps fetches lighter when pictures are not
        // needed.
        if (p.WithPictures)
        {
            keysToFetch.Add(CNContactKey.ImageData);
        }

        string? nameOrEmail = null;
        var phoneFragments = new List<string>();

        if (p.TelephoneNumber != null)
        {
            var raw = p.TelephoneNumber.SearchDigits;
            if (!string.IsNullOrEmpty(raw))
            {
                // Only digits are kept, so "(555) 010" becomes the fragment "555010".
                phoneFragments.Add(new string(raw.Where(char.IsDigit).ToArray()));
            }
        }

        if (!string.IsNullOrWhiteSpace(p.Query))
        {
            var trimmed = p.Query.Where(c => !char.IsWhiteSpace(c)).ToArray();
            // A query made only of digits and + - ( ) is treated as a phone number. For example,
            // "+1 (555) 010" yields digits "1555010". Anything else, such as "555-abc", becomes a
            // name search. A query of only "+-" yields neither criterion.
            if (trimmed.Length > 0 && trimmed.All(c => char.IsDigit(c) || c is '+' or '-' or '(' or ')'))
            {
                var digits = new string(p.Query.Where(char.IsDigit).ToArray());
                if (digits.Length > 0)
                {
                    phoneFragments.Add(digits);
                }
            }
            else
            {
                nameOrEmail = p.Query;
            }
        }

        var predicates = new List<NSPredicate>();
        if (!string.IsNullOrWhiteSpace(nameOrEmail))
        {
            // The system name predicate matches the query against contact names.
            predicates.Add(CNContact.GetPredicateForContacts(nameOrEmail));
        }

        if (!string.IsNullOrWhiteSpace(p.EmailAddress))
        {
            predicates.Add(CNContact.GetPredicateForContactsMatchingEmailAddress(p.EmailAddress));
        }

        if (p.Id != null)
        {
            // Matches exact contact identifiers.
            var contactsToSearchFor = new[] { p.Id };
            predicates.Add(CNContact.GetPredicateForContacts(contactsToSearchFor));
        }

        NSPredicate? predicate = null;
        // One predicate is used as is. Several are ORed, so a contact matching any of them
        // qualifies.
        if (predicates.Count == 1)
        {
            predicate = predicates[0];
        }
        else if (predicates.Count > 1)
        {
            predicate = NSCompoundPredicate.CreateOrPredicate(predicates.ToArray());
        }

        CNContact[] contacts;
        // Phone criteria are matched in memory: the whole store is enumerated with unified
        // results, and each contact's digits are substring-checked.
        if (phoneFragments.Count > 0)
        {
            var all = new List<CNContact>();
            var fetchRequest = new CNContactFetchRequest(keysToFetch.ToArray())
            {
                UnifyResults = true
            };
            // The callback never sets stop, so every contact in the store is collected.
            store.EnumerateContacts(fetchRequest, out var error, (CNContact contact, ref bool stop) => all.Add(contact));
            if (error != null) throw new InvalidOperationException(error.LocalizedDescription);

            var phoneMatches = all.Where(c =>
            {
                if (c?.PhoneNumbers == null) return false;
                foreach (var phone in c.PhoneNumbers)
                {
                    var raw = phone?.Value?.StringValue;
                    if (string.IsNullOrEmpty(raw)) continue;
                    // The contact's number is reduced to digits before comparing. "+1 555-0100"
                    // becomes "15550100", which contains the fragment "5550100".
                    var digits = new string(raw.Where(char.IsDigit).ToArray());
                    if (digits.Length == 0) continue;
                    foreach (var fragment in phoneFragments)
                    {
                        if (!string.IsNullOrEmpty(fragment) && digits.Contains(fragment))
                        {
                            return true;
                        }
                    }
                }
                return false;
            });

            if (predicate != null)
            {
                var unified = store.GetUnifiedContacts(predicate, keysToFetch.ToArray(), out error);
                if (error != null) throw new InvalidOperationException(error.LocalizedDescription);

                // Phone matches come first in the combined sequence. Grouping by Identifier then
                // keeps one copy of a contact found by both routes, taking the phone-match
                // instance.
                var combined = phoneMatches.Concat(unified ?? Array.Empty<CNContact>());
                contacts = combined
                    .GroupBy(c => c.Identifier)
                    .Select(g => g.First())
                    .ToArray();
            }
            else
            {
                contacts = phoneMatches.ToArray();
            }
        }
        else if (predicate != null)
        {
            // With no phone fragments, the predicate query alone decides the result.
            contacts = store.GetUnifiedContacts(predicate, keysToFetch.ToArray(), out var error);
            if (error != null) throw new InvalidOperationException(error.LocalizedDescription);
        }
        else
        {
            // No predicates specified: return all contacts
            var tmp = new List<CNContact>();
            var fetchRequest = new CNContactFetchRequest(keysToFetch.ToArray())
            {
                UnifyResults = true
            };
            // Enumeration errors surface as InvalidOperationException, just as in the other fetch
            // branches.
            store.EnumerateContacts(fetchRequest, out var error, (CNContact contact, ref bool stop) => tmp.Add(contact));
            if (error != null) throw new InvalidOperationException(error.LocalizedDescription);
            contacts = tmp.ToArray();
        }

        // Paging happens after all filtering and merging. With Offset 20 and Count 10, items 21 to
        // 30 are returned. A Count of 0 returns an empty array.
        return (contacts ?? Array.Empty<CNContact>()).Skip(p.Offset).Take(p.Count).ToArray();
    }

    /// <summary>
    /// Returns a store the caller owns. The lock is held across every await, including the message
    /// box, so a second caller waits until the first caller's request and prompt are finished.
    /// </summary>
    public static async Task<CNContactStore> CreateAuthorizedStore()
    {
        using (await _overlappingLock.LockAsync())
        {
            var entityType = CNEntityType.Contacts;
            var contactStore = new CNContactStore();
            if (CNContactStore.GetAuthorizationStatus(entityType) != CNAuthorizationStatus.Authorized)
            {
                // Access is requested only when the current status is not Authorized.
                // Already-authorized callers skip the prompt.
                var authResult = await contactStore.RequestAccessAsync(entityType);
                if (!authResult.Item1)
                {
                    Logger.Warning("Contacts access denied: " + authResult.Item2?.LocalizedDescription);

                    if (!_messageBoxShown)
                    {
                        // The flag is set only after the message box completes. Since the lock is
                        // held, no other caller can see it as false in the meantime.
                        await Platform.Current.ShowMessageBox("Contacts access disabled", "Please allow contacts access and try again");
                        _messageBoxShown = true;
                        // Opens the Contacts privacy settings so the user can grant access before
                        // retrying.
                        NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl("x-apple.systempreferences:com.apple.preference.security?Privacy_Contacts"));
                    }
                    // The store is disposed before throwing, because the caller never receives it
                    // on this path.
                    contactStore.Dispose();
                    throw new InvalidOperationException(authResult.Item2?.LocalizedDescription ?? "Contacts access denied");
                }
            }
            return contactStore;
        }
    }
}
