/*
 * Defines the MAPI named-property definitions for a contact's three e-mail slots and one tagged
 * business-home-page property, plus extension methods that clear a whole slot from a Contact. Each
 * slot consists of five properties in the Address property set: display name, address type,
 * address and original display name (all strings), and original entry id (binary). Each
 * RemoveEmailN method removes all five properties of its own slot, one call per property, so the
 * slot is cleared as a unit rather than leaving part of an address behind. The group arrays hold
 * the same five definitions per slot in the same order, so a slot can be passed around as one
 * array.
 */
using Microsoft.Exchange.WebServices.Data;

namespace CrmAddin.Exchange
{
    public static class ContactExtensions
    {
        /// <summary>
        /// Slot 1 ids start at 0x8080. The address type, address, original display name and
        /// original entry id sit at offsets 2, 3, 4 and 5 from that base, and offset 1 is not
        /// defined here.
        /// </summary>
        public static readonly ExtendedPropertyDefinition PidLidEmail1DisplayName =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8080, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail1AddressType =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8082, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail1Address =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8083, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail1OriginalDisplayName =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8084, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail1OriginalEntryId =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8085, MapiPropertyType.Binary);

        /// <summary>
        /// The order is display name, address type, address, original display name, then original
        /// entry id. Email2PropertyGroup and Email3PropertyGroup use the same order.
        /// </summary>
        public static readonly ExtendedPropertyDefinition[] Email1PropertyGroup = new ExtendedPropertyDefinition[]
            {PidLidEmail1DisplayName, PidLidEmail1AddressType, PidLidEmail1Address, PidLidEmail1OriginalDisplayName, PidLidEmail1OriginalEntryId};


        /// <summary>
        /// Slot 2 repeats slot 1's layout shifted by 0x10, so 0x8080 becomes 0x8090 and 0x8085
        /// becomes 0x8095.
        /// </summary>
        public static readonly ExtendedPropertyDefinition PidLidEmail2DisplayName =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8090, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail2AddressType =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8092, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail2Address =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8093, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail2OriginalDisplayName =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8094, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail2OriginalEntryId =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8095, MapiPropertyType.Binary);

        public static ExtendedPropertyDefinition[] Email2PropertyGroup = new ExtendedPropertyDefinition[]
            {PidLidEmail2DisplayName, PidLidEmail2AddressType, PidLidEmail2Address, PidLidEmail2OriginalDisplayName, PidLidEmail2OriginalEntryId};

        /// <summary>
        /// Slot 3 shifts by another 0x10, giving 0x80A0 through 0x80A5.
        /// </summary>
        public static readonly ExtendedPropertyDefinition PidLidEmail3DisplayName =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A0, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail3AddressType =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A2, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail3Address =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A3, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail3OriginalDisplayName =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A4, MapiPropertyType.String);
        public static readonly ExtendedPropertyDefinition PidLidEmail3OriginalEntryId =
            new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A5, MapiPropertyType.Binary);

        public static ExtendedPropertyDefinition[] Email3PropertyGroup = new ExtendedPropertyDefinition[]
            {PidLidEmail3DisplayName, PidLidEmail3AddressType, PidLidEmail3Address, PidLidEmail3OriginalDisplayName, PidLidEmail3OriginalEntryId};

        /// <summary>
        /// Unlike the slot properties, this one has no property set and is identified by a bare
        /// property tag plus type.
        /// </summary>
        public static readonly ExtendedPropertyDefinition PidTagBusinessHomePage =
            new ExtendedPropertyDefinition(0x3A51, MapiPropertyType.String);


        /// <summary>
        /// Clears e-mail slot 2 by removing each of its five properties from the contact's extended
        /// properties, and leaves slots 1 and 3 untouched. The boolean result of
        /// RemoveExtendedProperty is ignored, so a property the contact never had is simply
        /// skipped.
        /// </summary>
        public static void RemoveEmail2(this Contact c)
        {
            c.RemoveExtendedProperty(PidLidEmail2DisplayName);
            c.RemoveExtendedProperty(PidLidEmail2AddressType);
            c.RemoveExtendedProperty(PidLidEmail2Address);
            c.RemoveExtendedProperty(PidLidEmail2OriginalDisplayName);
            c.RemoveExtendedProperty(PidLidEmail2OriginalEntryId);
        }
        /// <summary>
        /// Same as RemoveEmail2, but for the five properties of slot 3.
        /// </summary>
        public static void RemoveEmail3(this Contact c)
        {
            c.RemoveExtendedProperty(PidLidEmail3DisplayName);
            c.RemoveExtendedProperty(PidLidEmail3AddressType);
            c.RemoveExtendedProperty(PidLidEmail3Address);
            c.RemoveExtendedProperty(PidLidEmail3OriginalDisplayName);
            c.RemoveExtendedProperty(PidLidEmail3OriginalEntryId);
        }
        /// <summary>
        /// Same pattern for slot 1. Each removal is independent of the others, so their order does
        /// not change the outcome.
        /// </summary>
        public static void RemoveEmail1(this Contact c)
        {
            c.RemoveExtendedProperty(PidLidEmail1DisplayName);
            c.RemoveExtendedProperty(PidLidEmail1AddressType);
            c.RemoveExtendedProperty(PidLidEmail1Address);
            c.RemoveExtendedProperty(PidLidEmail1OriginalDisplayName);
            c.RemoveExtendedProperty(PidLidEmail1OriginalEntryId);
        }
    }
}
