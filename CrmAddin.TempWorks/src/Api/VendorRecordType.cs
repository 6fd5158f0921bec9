/*
 * Defines the vendor record type: it lists from the Search/Vendors path and maps only the contact
 * name. Its origin type id is -1, so SearchAsync throws for vendors, while ListAsync still works.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.TempWorks.Api
{
  class VendorRecordType : TempWorksRecordType
  {
    internal static string SingularName => "Vendor";

    /// <summary>
    /// Yields "Vendors".
    /// </summary>
    internal static string PluralName => SingularName + "s";
    protected override string EntityApiEndPoint => "Search/Vendors";
    /// <summary>
    /// -1 means no origin type, which blocks searching.
    /// </summary>
    protected override int originTypeId => -1;
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
    {
      ["contactName"] = AddressBookFieldDescriptor.ContactName
    };

    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
    {
      [AddressBookFieldDescriptor.ContactName] = "contactName"
    };

    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
  {
      AddressBookFieldDescriptor.ContactName
    };

    /// <summary>
    /// "Vendor" serves as both the id and the name, and records can be created.
    /// </summary>
    public VendorRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName, true)
    {
    }
  }
}
