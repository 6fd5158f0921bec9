/*
 * Converts between Goldmine contact DTOs and generic address book records in both directions for
 * the CONTACT1 record type. AbrFromContact reads a ContactDto into seventeen typed fields plus a
 * JSON compound key. AbrToContact goes the other way, building an XML "data" element with
 * Name="row" whose DataParameters are keyed by upper-case column names. Both directions use the
 * static Phone1–3 and Address1–3 descriptors, so a value written under one label is read back
 * under the same label.
 */
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.Goldmine.Api;


namespace CrmAddin.Goldmine;

class Contact1RecordType : AddressBookRecordType
{
    public Contact1RecordType(ICrmAddin addin) : base(addin, "CONTACT1", "Contact", true, false, null, false)
    {
    }

    internal AddressBookRecord AbrFromContact(ContactDto contact)
    {
        // Each value passes through NullIfEmpty. If contact itself is null, the ?. chain makes
        // every field value null rather than throwing.
        var fields = new AddressBookField[] {
            new AddressBookField(AddressBookFieldDescriptor.ContactName, contact?.Name?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.CompanyName, contact?.Company?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.Department, contact?.Department?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.JobTitle, contact?.Title?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.Fax, contact?.Fax?.NullIfEmpty()),
            new AddressBookField(Phone1, contact?.Phone1?.NullIfEmpty()),
            new AddressBookField(Phone2, contact?.Phone2?.NullIfEmpty()),
            new AddressBookField(Phone3, contact?.Phone3?.NullIfEmpty()),
            new AddressBookField(Address1, contact?.Address1?.NullIfEmpty()),
            new AddressBookField(Address2, contact?.Address2?.NullIfEmpty()),
            new AddressBookField(Address3, contact?.Address3?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.City, contact?.City?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.State, contact?.State?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.PostalCode, contact?.Zip?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.Country, contact?.Country?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.Website, contact?.WebSite?.NullIfEmpty()),
            new AddressBookField(AddressBookFieldDescriptor.Email, contact?.Email?.NullIfEmpty()),
        };

        // The key is null whenever AccountNo is null or empty, including when contact is null, so
        // contact.AccountNo is only dereferenced once it is known to be non-null. Otherwise it is
        // compact JSON such as {"AccountNo":"A1","RecId":"R9"}, with properties in anonymous-type
        // order.
        var compoundKey = string.IsNullOrEmpty(contact?.AccountNo) ? null : JObject.FromObject(new { contact.AccountNo, contact.RecId }).ToString(Newtonsoft.Json.Formatting.None);

        // The spread copies the fields array into whatever collection the record constructor
        // takes.
        return new AddressBookRecord(this, compoundKey, [.. fields]);
    }

    /// <summary>
    /// Only field values are written into the parameters. The record's compound key is not read, so
    /// AccountNo and RecId are not put into the DTO by this method.
    /// </summary>
    internal static ContactDto AbrToContact(AddressBookRecord addressBookRecord)
    {
        return new(new XElement("data", new XAttribute("Name", "row"), new DataParameters
        {
            { "CONTACT", addressBookRecord.ContactName },
            { "COMPANY", addressBookRecord.CompanyName },
            { "DEPARTMENT", addressBookRecord.GetValue<string>(AddressBookFieldDescriptor.Department) },
            { "TITLE", addressBookRecord.GetValue<string>(AddressBookFieldDescriptor.JobTitle) },
            { "FAX", addressBookRecord.Fax},
            { "PHONE1", addressBookRecord.GetValue<string>(Phone1)},
            { "PHONE2", addressBookRecord.GetValue<string>(Phone2)},
            { "PHONE3", addressBookRecord.GetValue<string>(Phone3)},
            { "ADDRESS1", addressBookRecord.GetValue<string>(Address1)},
            { "ADDRESS2", addressBookRecord.GetValue<string>(Address2)},
            { "ADDRESS3", addressBookRecord.GetValue<string>(Address3)},
            { "CITY", addressBookRecord.City},
            { "STATE", addressBookRecord.State},
            { "ZIP", addressBookRecord.PostalCode},
            { "COUNTRY", addressBookRecord.Country},
            { "EMAIL", addressBookRecord.Email},
            { "WEBSITE", addressBookRecord.Website},
        }));
    }

    /// <summary>
    /// These are variants of the generic Phone and Street descriptors, renamed with ButWithName so
    /// that three phones and three street lines can sit in one record.
    /// </summary>
    internal static readonly AddressBookFieldDescriptor Phone1 = AddressBookFieldDescriptor.Phone.ButWithName("Phone 1");
    internal static readonly AddressBookFieldDescriptor Phone2 = AddressBookFieldDescriptor.Phone.ButWithName("Phone 2");
    internal static readonly AddressBookFieldDescriptor Phone3 = AddressBookFieldDescriptor.Phone.ButWithName("Phone 3");
    internal static readonly AddressBookFieldDescriptor Address1 = AddressBookFieldDescriptor.Street.ButWithName("Address 1");
    internal static readonly AddressBookFieldDescriptor Address2 = AddressBookFieldDescriptor.Street.ButWithName("Address 2");
    internal static readonly AddressBookFieldDescriptor Address3 = AddressBookFieldDescriptor.Street.ButWithName("Address 3");
}
