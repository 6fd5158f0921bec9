using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.NetSuite
{
    internal class NetSuiteField
    {
        internal NetSuiteField(AbfdProperties properties)
        {
            Properties = properties;
            Descriptor = new AddressBookFieldDescriptor(properties.Id, properties.FieldType, properties.WellKnownName, properties.Name, properties.Ordinal);
        }

        internal AbfdProperties Properties { get; }

        internal AddressBookFieldDescriptor Descriptor { get; }
    }
}
