/*
 * Converts leads between the API's XML and address book records. FromXml reads the id element,
 * plus every child element named in LeadFieldMap, into fields. ToXml writes a record element with
 * one child for each field whose descriptor is in LeadDescriptorMap. The two maps are not mirror
 * images: reading takes status and fullname, while writing sends firstname and lastname instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Torvevo
{
    internal class LeadRecordType : AddressBookRecordType
    {
        public LeadRecordType(ICrmAddin addin) : base(addin, "Lead", "Lead", true)
        {
        }

        /// <summary>
        /// Expects an id child element. Fields keep the document order of the child elements, and
        /// elements missing from LeadFieldMap, id included, are skipped; a repeated element yields
        /// one field per occurrence.
        /// </summary>
        internal AddressBookRecord FromXml(XElement xml)
        {
            return new AddressBookRecord(
                this,
                xml.Element("id").Value,
                xml.Elements()
                    .Where(el => LeadFieldMap.ContainsKey(el.Name.ToString()))
                    .Select(el => new AddressBookField(
                        LeadFieldMap[el.Name.ToString()],
                        el.Value
                    ))
                    .ToArray()
            );
        }

        /// <summary>
        /// Fields whose descriptor is not in LeadDescriptorMap, such as ContactType or ContactName,
        /// are dropped. A record holding only those gives an empty record element.
        /// </summary>
        internal static XElement ToXml(AddressBookRecord lead)
        {
            var xml = new XElement("record");

            foreach (var field in lead.Fields)
            {
                if (LeadDescriptorMap.TryGetValue(field.Descriptor, out var xmlName))
                {
                    xml.Add(new XElement(xmlName, field.Value));
                }
            }

            return xml;
        }

        /// <summary>
        /// The same two instances appear in both maps below, so phone1 read by FromXml is written
        /// back as phone1 by ToXml, and phone2 likewise.
        /// </summary>
        internal static AddressBookFieldDescriptor Phone1Field { get; } =
            AddressBookFieldDescriptor.Phone.ButWithName("Phone 1");

        internal static AddressBookFieldDescriptor Phone2Field { get; } =
            AddressBookFieldDescriptor.Phone.ButWithName("Phone 2");

        internal static Dictionary<string, AddressBookFieldDescriptor> LeadFieldMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>()
            {
                ["status"] = AddressBookFieldDescriptor.ContactType,
                ["fullname"] = AddressBookFieldDescriptor.ContactName,
                ["company"] = AddressBookFieldDescriptor.CompanyName,
                ["phone1"] = Phone1Field,
                ["phone2"] = Phone2Field,
                ["address"] = AddressBookFieldDescriptor.Street,
                ["towncity"] = AddressBookFieldDescriptor.City,
                ["postcode"] = AddressBookFieldDescriptor.PostalCode,
                ["email"] = AddressBookFieldDescriptor.Email
            };

        internal static Dictionary<AddressBookFieldDescriptor, string> LeadDescriptorMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>()
            {
                [AddressBookFieldDescriptor.FirstName] = "firstname",
                [AddressBookFieldDescriptor.LastName] = "lastname",
                [AddressBookFieldDescriptor.CompanyName] = "company",
                [Phone1Field] = "phone1",
                [Phone2Field] = "phone2",
                [AddressBookFieldDescriptor.Street] = "address",
                [AddressBookFieldDescriptor.City] = "towncity",
                [AddressBookFieldDescriptor.PostalCode] = "postcode",
                [AddressBookFieldDescriptor.Email] = "email",
            };
    }
}
