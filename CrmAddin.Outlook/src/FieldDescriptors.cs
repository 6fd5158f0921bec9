/*
 * Defines the address-book field descriptors the Outlook add-in works with, each a read-only
 * static field set up when the type is initialized. Most come from DescriptorFrom, which copies a
 * shared AddressBookFieldDescriptor and swaps in a new id. The second and third email fields and
 * every phone field are built directly, so each can have its own display name. In every case the
 * id is the C# field name taken through nameof, so renaming a field also changes the descriptor's
 * id string.
 */
using System;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Outlook
{
    /// <summary>
    /// Just a collection of known AddressBookFieldDescriptor(s) for the OUtlook add-in
    /// </summary>
    static internal class FieldDescriptors
    {
        /// <summary>
        /// Helper to clone a FieldDescriptor with a new UniqueId
        /// </summary>
        /// <returns></returns>
        private static AddressBookFieldDescriptor DescriptorFrom(String id, AddressBookFieldDescriptor descriptor)
        {
            // Only the id changes: FieldType, WellKnownName, Name and Ordinal are read from the
            // source descriptor and passed to the constructor in that order. For example, Body
            // becomes a descriptor with id "Body" and the Notes descriptor's type, well-known
            // name, display name and ordinal. A null source descriptor throws here during type
            // initialization, so the class fails on first use.
            return new AddressBookFieldDescriptor(id, descriptor.FieldType, descriptor.WellKnownName, descriptor.Name, descriptor.Ordinal);
        }

        internal readonly static AddressBookFieldDescriptor Body = DescriptorFrom(nameof(Body), AddressBookFieldDescriptor.Notes);

        /// <summary>
        /// The five business address fields reuse the generic City, Country, PostalCode, State and
        /// Street descriptors. They share those descriptors' type, label and ordinal and differ
        /// only in id.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor BusinessAddressCity = DescriptorFrom(nameof(BusinessAddressCity), AddressBookFieldDescriptor.City);

        internal readonly static AddressBookFieldDescriptor BusinessAddressCountry = DescriptorFrom(nameof(BusinessAddressCountry), AddressBookFieldDescriptor.Country);

        internal readonly static AddressBookFieldDescriptor BusinessAddressPostalCode = DescriptorFrom(nameof(BusinessAddressPostalCode), AddressBookFieldDescriptor.PostalCode);

        internal readonly static AddressBookFieldDescriptor BusinessAddressState = DescriptorFrom(nameof(BusinessAddressState), AddressBookFieldDescriptor.State);

        internal readonly static AddressBookFieldDescriptor BusinessAddressStreet = DescriptorFrom(nameof(BusinessAddressStreet), AddressBookFieldDescriptor.Street);

        internal readonly static AddressBookFieldDescriptor CompanyName = DescriptorFrom(nameof(CompanyName), AddressBookFieldDescriptor.CompanyName);

        /// <summary>
        /// Email1Address copies Email whole, including its display name, while Email2Address and
        /// Email3Address below carry their own labels.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor Email1Address = DescriptorFrom(nameof(Email1Address), AddressBookFieldDescriptor.Email);

        /// <summary>
        /// Built with the constructor rather than DescriptorFrom so the label can be "Email 2"
        /// ("Email 3" on the next line). Type and well-known name are given as FieldType.Email and
        /// FieldWellKnownName.Email instead of being copied. The ordinal is the Email descriptor's,
        /// so all three email fields share one ordinal.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor Email2Address = new AddressBookFieldDescriptor(nameof(Email2Address), FieldType.Email, FieldWellKnownName.Email, "Email 2", AddressBookFieldDescriptor.Email.Ordinal);
        internal readonly static AddressBookFieldDescriptor Email3Address = new AddressBookFieldDescriptor(nameof(Email3Address), FieldType.Email, FieldWellKnownName.Email, "Email 3", AddressBookFieldDescriptor.Email.Ordinal);

        /// <summary>
        /// FullName, WebPage and Categories take their settings from descriptors under other names:
        /// ContactName, Website and ContactType respectively.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor FullName = DescriptorFrom(nameof(FullName), AddressBookFieldDescriptor.ContactName);

        internal readonly static AddressBookFieldDescriptor FirstName = DescriptorFrom(nameof(FirstName), AddressBookFieldDescriptor.FirstName);

        internal readonly static AddressBookFieldDescriptor LastName = DescriptorFrom(nameof(LastName), AddressBookFieldDescriptor.LastName);

        internal readonly static AddressBookFieldDescriptor WebPage = DescriptorFrom(nameof(WebPage), AddressBookFieldDescriptor.Website);

        internal readonly static AddressBookFieldDescriptor Categories = DescriptorFrom(nameof(Categories), AddressBookFieldDescriptor.ContactType);

        /// <summary>
        /// Each phone descriptor from here to TtyTddTelephoneNumber is built with FieldType.Phone,
        /// FieldWellKnownName.Phone and its own label, and passes
        /// AddressBookFieldDescriptor.PhoneFields as the last argument. Only the id and the label
        /// differ between them.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor BusinessTelephoneNumber = new AddressBookFieldDescriptor(nameof(BusinessTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Business phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor Business2TelephoneNumber = new AddressBookFieldDescriptor(nameof(Business2TelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Business phone 2", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor HomeTelephoneNumber = new AddressBookFieldDescriptor(nameof(HomeTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Home phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor Home2TelephoneNumber = new AddressBookFieldDescriptor(nameof(Home2TelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Home phone 2", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor PrimaryTelephoneNumber = new AddressBookFieldDescriptor(nameof(PrimaryTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Primary phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor BusinessFaxNumber = new AddressBookFieldDescriptor(nameof(BusinessFaxNumber), FieldType.Phone, FieldWellKnownName.Phone, "Business fax", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor OtherTelephoneNumber = new AddressBookFieldDescriptor(nameof(OtherTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Other phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor CallbackTelephoneNumber = new AddressBookFieldDescriptor(nameof(CallbackTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Callback phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor CarTelephoneNumber = new AddressBookFieldDescriptor(nameof(CarTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Car phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor CompanyMainTelephoneNumber = new AddressBookFieldDescriptor(nameof(CompanyMainTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Company main phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor HomeFaxNumber = new AddressBookFieldDescriptor(nameof(HomeFaxNumber), FieldType.Phone, FieldWellKnownName.Phone, "Home fax", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor IsdnNumber = new AddressBookFieldDescriptor(nameof(IsdnNumber), FieldType.Phone, FieldWellKnownName.Phone, "ISDN", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor OtherFaxNumber = new AddressBookFieldDescriptor(nameof(OtherFaxNumber), FieldType.Phone, FieldWellKnownName.Phone, "Other fax", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor PagerNumber = new AddressBookFieldDescriptor(nameof(PagerNumber), FieldType.Phone, FieldWellKnownName.Phone, "Pager", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor RadioTelephoneNumber = new AddressBookFieldDescriptor(nameof(RadioTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Radio phone", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor TelexNumber = new AddressBookFieldDescriptor(nameof(TelexNumber), FieldType.Phone, FieldWellKnownName.Phone, "Telex", AddressBookFieldDescriptor.PhoneFields);
        internal readonly static AddressBookFieldDescriptor TtyTddTelephoneNumber = new AddressBookFieldDescriptor(nameof(TtyTddTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "TTY/TDD phone", AddressBookFieldDescriptor.PhoneFields);
        /// <summary>
        /// Unlike the other phone descriptors, MobileTelephoneNumber passes the Phone descriptor's
        /// Ordinal as the last argument instead of PhoneFields.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor MobileTelephoneNumber = new AddressBookFieldDescriptor(nameof(MobileTelephoneNumber), FieldType.Phone, FieldWellKnownName.Phone, "Mobile phone", AddressBookFieldDescriptor.Phone.Ordinal);
    }
}
