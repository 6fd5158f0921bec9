/*
 * Holds one SugarCRM field mapping: the CRM column name, the address-book descriptor it feeds, an
 * optional ordered list of sub-fields, a length limit and a modify flag. The static helper turns a
 * field-type string into a descriptor.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SugarCrm;

public class SugarCrmField
{
    public SugarCrmField()
    {
    }

    public SugarCrmField(IEnumerable<string> fieldParts)
    {
        // A null sequence is treated as empty, so FieldParts is never null and keeps the given
        // order.
        FieldParts.AddRange(fieldParts ?? Enumerable.Empty<string>());
    }

    internal static AddressBookFieldDescriptor DescriptorFromFieldType(string fieldType)
    {
        // Unrecognised type strings, including null, fall to the discard arm and return null, so
        // callers must check for null.
        return fieldType switch
        {
            "fullname" => AddressBookFieldDescriptor.ContactName,
            "name" => AddressBookFieldDescriptor.CompanyName,
            "email" => AddressBookFieldDescriptor.Email,
            "phone" => AddressBookFieldDescriptor.Phone.CloneWithNewName(null),
            "image" => AddressBookFieldDescriptor.Picture,
            "url" => AddressBookFieldDescriptor.Website,
            _ => null,
        };
    }

    public AddressBookFieldDescriptor Descriptor { get; set; }
    public string Field { get; set; }
    public List<string> FieldParts { get; private set; } = new List<string>();
    public int MaxLength { get; set; }
    public bool CanModify { get; set; }
}
