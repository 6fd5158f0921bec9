/*
 * Defines address-book fields: a descriptor holding each field's id, type, well-known meaning,
 * display name and sort ordinal, and a field that pairs a descriptor with a value. Ordinals come
 * from mutable static band counters that NextField advances by 100 as each predefined descriptor
 * is created, so declaration order sets the order within a band. When no ordinal is passed, the
 * general constructor picks a band from the well-known name. A second constructor builds
 * descriptors for CRM fields from a lookup table plus an optional JSON path.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;

#endregion

namespace IXRIRIX.Common.CrmAddin
{
    public class AddressBookField
    {
        /// <summary>
        /// String values pass through FixLineEndings once, here; values assigned later through the
        /// Value setter are stored unchanged.
        /// </summary>
        public AddressBookField(AddressBookFieldDescriptor descriptor, object value = null)
        {
            Descriptor = descriptor;
            if (value is string s)
                value = s.FixLineEndings();
            Value = value;
        }

        public AddressBookFieldDescriptor Descriptor { get; }

        public object Value { get; set; }

        /// <summary>
        /// Descriptor is read without a null check, so a field built with a null descriptor throws
        /// here.
        /// </summary>
        public override string ToString() => Descriptor.Name + " = " + Value.IfNull(() => "< empty >", o => o.ToString());
    }

    public sealed class AddressBookFieldDescriptor
    {
        /// <summary>
        /// Also serves as the constructor's "no ordinal given" marker, so passing int.MaxValue
        /// explicitly still triggers the band fallback.
        /// </summary>
        public const int AnyOtherField = int.MaxValue;
        /// <summary>
        /// Step between fields in a band; with bands 10000 apart, 99 fields fit in one band before
        /// its ordinals reach the next band's base.
        /// </summary>
        private const int FieldInc = 100;

        /// <summary>
        /// Band bases are mutable statics rather than constants because NextField advances them.
        /// They must stay declared above the descriptors, since static initializers run in textual
        /// order.
        /// </summary>
        public static int HeaderField = int.MinValue;
        public static int TopFields = 0;
        public static int NameFields = 10000;
        public static int NamePlusFields = 20000;
        public static int PhoneFields = 30000;
        public static int PhonePlusFields = 40000;
        public static int AddressFields = 50000;
        public static int ExtraFields = 60000;
        public static int BottomFields = 100000;

        /// <summary>
        /// Adds FieldInc to the counter and returns the new value, so the first field in a band
        /// sits 100 above its base: Title gets 10100 and ContactName 10200, and NameFields ends at
        /// 10700 after JobTitle.
        /// </summary>
        public static int NextField(ref int v)
        {
            v = v + FieldInc;
            return v;
        }

        /// <summary>
        /// Picture uses HeaderField directly, int.MinValue, the lowest ordinal of all.
        /// </summary>
        public static readonly AddressBookFieldDescriptor Picture = new AddressBookFieldDescriptor("1252F9DB-67F1-4539-93D8-D35FBA3A2D56", FieldType.Image, FieldWellKnownName.Picture, "Picture", HeaderField);
        public static readonly AddressBookFieldDescriptor Title = new AddressBookFieldDescriptor("311C7A6C-E2E3-4F65-97F5-DEAE44120558", FieldType.Text, FieldWellKnownName.Title, "Title", NextField(ref NameFields));
        public static readonly AddressBookFieldDescriptor ContactName = new AddressBookFieldDescriptor("0D9C7A6C-E2E3-4F65-97F5-DEAE44120558", FieldType.Text, FieldWellKnownName.ContactName, "Name", NextField(ref NameFields));
        public static readonly AddressBookFieldDescriptor FirstName = new AddressBookFieldDescriptor("318239C2-693D-4CDB-9B57-B5B1FFB66BDE", FieldType.Text, FieldWellKnownName.FirstName, "First name", NextField(ref NameFields));
        public static readonly AddressBookFieldDescriptor LastName = new AddressBookFieldDescriptor("B7D2ABD6-B8DC-4DE7-9706-8AC37AF9570B", FieldType.Text, FieldWellKnownName.LastName, "Last name", NextField(ref NameFields));
        public static readonly AddressBookFieldDescriptor CompanyName = new AddressBookFieldDescriptor("E4BB6E1D-7AE8-4886-9217-41B55691C66F", FieldType.Text, FieldWellKnownName.CompanyName, "Company", NextField(ref NameFields));
        public static readonly AddressBookFieldDescriptor Department = new AddressBookFieldDescriptor("FBD67A0A-0030-4E88-AF52-C52C26F4114A", FieldType.Text, FieldWellKnownName.Department, "Department", NextField(ref NameFields));
        public static readonly AddressBookFieldDescriptor JobTitle = new AddressBookFieldDescriptor("F3ECBFB7-20C2-4358-8BDB-D712B1E58D2F", FieldType.Text, FieldWellKnownName.JobTitle, "Job title", NextField(ref NameFields));
        /// <summary>
        /// ContactType opens the NamePlus band at 20100.
        /// </summary>
        public static readonly AddressBookFieldDescriptor ContactType = new AddressBookFieldDescriptor("D7E09516-CCC0-42FD-9E62-25C29999B9D2", FieldType.Text, FieldWellKnownName.ContactType, "Contact type", NextField(ref NamePlusFields));
        public static readonly AddressBookFieldDescriptor Phone = new AddressBookFieldDescriptor("116C6236-4F45-43F2-A41D-A1977D0A4B0F", FieldType.Phone, FieldWellKnownName.Phone, "Telephone", NextField(ref PhoneFields));
        /// <summary>
        /// Fax and Email share the PhonePlus band at 40100 and 40200, while Phone alone takes
        /// 30100.
        /// </summary>
        public static readonly AddressBookFieldDescriptor Fax = new AddressBookFieldDescriptor("53C57CFF-3930-415F-86AD-927E5CB745CB", FieldType.Phone, FieldWellKnownName.Fax, "Fax", NextField(ref PhonePlusFields));
        public static readonly AddressBookFieldDescriptor Email = new AddressBookFieldDescriptor("3639211D-3BDF-46B4-BBD4-EF2A56F2FE5A", FieldType.Email, FieldWellKnownName.Email, "Email", NextField(ref PhonePlusFields));
        /// <summary>
        /// Address fields run from 50100 (Building) to 50800 (Country) in declaration order, so
        /// reordering these lines reorders them.
        /// </summary>
        public static readonly AddressBookFieldDescriptor Building = new AddressBookFieldDescriptor("76BB72D9-02E2-4B8C-8DAA-620D34829522", FieldType.Text, FieldWellKnownName.Building, "Building", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor Street = new AddressBookFieldDescriptor("74D657B3-1DF5-407B-ADA3-4C87BFE9E00B", FieldType.Text, FieldWellKnownName.Street, "Street", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor Address = new AddressBookFieldDescriptor("E9B048D2-B856-41FC-A87C-154E850ADFD7", FieldType.Text, FieldWellKnownName.Address, "Address", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor City = new AddressBookFieldDescriptor("FB3F9E90-1263-43AD-A7F1-325D6FADD723", FieldType.Text, FieldWellKnownName.City, "Town", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor County = new AddressBookFieldDescriptor("D0DF14E1-763E-400F-B236-7831BDBF0660", FieldType.Text, FieldWellKnownName.County, "County", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor State = new AddressBookFieldDescriptor("6B118001-A92C-47DB-BB85-AA24A01DEAA2", FieldType.Text, FieldWellKnownName.State, "State", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor PostalCode = new AddressBookFieldDescriptor("177B004D-6D46-419A-94CD-3BB1FCC54E5D", FieldType.Text, FieldWellKnownName.PostalCode, "Postal code", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor Country = new AddressBookFieldDescriptor("01CF75A0-694D-4887-8330-B7C4E5106504", FieldType.Text, FieldWellKnownName.Country, "Country", NextField(ref AddressFields));
        public static readonly AddressBookFieldDescriptor Website = new AddressBookFieldDescriptor("7786793A-4104-47EB-82F3-483595D35D1E", FieldType.Text, FieldWellKnownName.Website, "Website", NextField(ref ExtraFields));
        /// <summary>
        /// Notes takes 100100 from the bottom band, while Website takes 60100.
        /// </summary>
        public static readonly AddressBookFieldDescriptor Notes = new AddressBookFieldDescriptor("EC11B748-64AF-4D65-9006-C37777CDD819", FieldType.Text, FieldWellKnownName.Notes, "Notes", NextField(ref BottomFields));

        /// <summary>
        /// Kept for existing callers; it only delegates to the ButWithName extension.
        /// </summary>
        [Obsolete]
        public AddressBookFieldDescriptor CloneWithNewName(string newName) =>
            this.ButWithName(newName);

        public AddressBookFieldDescriptor(string id, FieldType fieldType, FieldWellKnownName wellKnownName, string name, int ordinal = AnyOtherField)
        {
            Id = id;
            FieldType = fieldType;
            WellKnownName = wellKnownName;
            Name = name;
            // The fallback reads the counters' current values, which static initialization has
            // already advanced: afterwards a ContactName or CompanyName descriptor gets 10700, the
            // same as JobTitle. Names with no case here, such as FirstName, Fax or Custom, keep
            // int.MaxValue.
            if (ordinal == AnyOtherField)
            {
                switch (wellKnownName)
                {
                    case FieldWellKnownName.Picture:
                        ordinal = HeaderField;
                        break;
                    case FieldWellKnownName.ContactName:
                    case FieldWellKnownName.CompanyName:
                        ordinal = NameFields;
                        break;
                    case FieldWellKnownName.ContactType:
                        ordinal = NamePlusFields;
                        break;
                    case FieldWellKnownName.Phone:
                        ordinal = PhoneFields;
                        break;
                    case FieldWellKnownName.Email:
                        ordinal = PhonePlusFields;
                        break;
                    case FieldWellKnownName.Street:
                    case FieldWellKnownName.City:
                    case FieldWellKnownName.Country:
                    case FieldWellKnownName.State:
                    case FieldWellKnownName.PostalCode:
                    case FieldWellKnownName.Building:
                        ordinal = AddressFields;
                        break;
                    case FieldWellKnownName.Website:
                        ordinal = ExtraFields;
                        break;
                    case FieldWellKnownName.Notes:
                        ordinal = BottomFields;
                        break;
                }
            }
            Ordinal = ordinal;
        }

        /// <summary>
        /// A well-known CRM field read from the record's JSON at its own path (see
        /// CrmRecordType.GetFieldValue); descriptors made for the same field share its id.
        /// </summary>
        public AddressBookFieldDescriptor(CrmFieldWellKnownName crmName, string name = null, string jsonPath = null)
            : this("Crm" + crmName, CrmFields[crmName].Item1, CrmFields[crmName].Item2, name ?? crmName.ToString())
        {
            // The chained call builds Id as "Crm" plus the enum name, for example "CrmTelephone1".
            // It takes the type and well-known name from CrmFields, so a name missing from that
            // table throws KeyNotFoundException. It leaves the ordinal to the fallback, so
            // Telephone1, Telephone2 and Telephone3 all map to Phone and take the current
            // PhoneFields value. JsonPath may stay null.
            JsonPath = jsonPath;
        }

        /// <summary>
        /// Static initializers run in order, so this table is built after the predefined
        /// descriptors; any static descriptor made with the CRM constructor must be declared below
        /// it. Id and Timestamp map to Custom, so they get no band and keep int.MaxValue.
        /// </summary>
        private static readonly Dictionary<CrmFieldWellKnownName, (FieldType, FieldWellKnownName)> CrmFields = new Dictionary<CrmFieldWellKnownName, (FieldType, FieldWellKnownName)>
        {
            [CrmFieldWellKnownName.Id] = (FieldType.Text, FieldWellKnownName.Custom),
            [CrmFieldWellKnownName.Timestamp] = (FieldType.DateTime, FieldWellKnownName.Custom),
            [CrmFieldWellKnownName.FullName] = (FieldType.Text, FieldWellKnownName.ContactName),
            [CrmFieldWellKnownName.GivenName] = (FieldType.Text, FieldWellKnownName.FirstName),
            [CrmFieldWellKnownName.CompanyName] = (FieldType.Text, FieldWellKnownName.CompanyName),
            [CrmFieldWellKnownName.EmailAddress] = (FieldType.Email, FieldWellKnownName.Email),
            [CrmFieldWellKnownName.Telephone1] = (FieldType.Phone, FieldWellKnownName.Phone),
            [CrmFieldWellKnownName.Telephone2] = (FieldType.Phone, FieldWellKnownName.Phone),
            [CrmFieldWellKnownName.Telephone3] = (FieldType.Phone, FieldWellKnownName.Phone),
            [CrmFieldWellKnownName.PostalCode] = (FieldType.Text, FieldWellKnownName.PostalCode),
        };

        /// <summary>
        /// Null for descriptors made by the general constructor; only the CRM constructor sets it.
        /// </summary>
        public string JsonPath { get; }

        public string Id { get; }
        public FieldType FieldType { get; }
        public FieldWellKnownName WellKnownName { get; }
        public string Name { get; }
        /// <summary>
        /// Band base plus multiples of 100, int.MinValue for the header, or int.MaxValue for fields
        /// without a band.
        /// </summary>
        public int Ordinal { get; }

        public override string ToString() => $"{Name} (FieldType: {FieldType}, WellKnownName: {WellKnownName})";
    }
}
