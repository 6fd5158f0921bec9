/*
 * Describes client contact records for the add-in's address book layer. It names the API resource
 * and the id format, and it holds two maps translating between JSON property names and
 * address-book fields in opposite directions. It also lists the fields a record must have. The
 * company_uuid property stands in for the company name field. The record id joins the base id with
 * the company uuid, so each contact id carries its company.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ServiceM8.Api;

internal class ServiceM8ClientContactRecordType : CrmRecordType
{
    internal static string SingularName => "Client Contact";

    internal static string PluralName => SingularName + "s";

    public override bool SupportsCreatePhoneActivityAndShow => false;

    protected override string IdFormat => "companycontact:{0}";

    protected override string IdProperty => "uuid";

    public override string GetAbrIdFromJson(JObject json)
    {
        // For example, a base id "A" with company_uuid "B" gives "A:B". When the base id is not a
        // string, the result is null rather than a partial id.
        return base.GetAbrIdFromJson(json) is string id ? id + ":" + (string) json["company_uuid"] : null;
    }

    /// <summary>
    /// Mobile is a descriptor cloned from Phone under a new name, and it serves as the key for the
    /// mobile property in both maps.
    /// </summary>
    internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

    /// <summary>
    /// This map and DescriptorToPropertyMap are exact inverses, so a property added to one must be
    /// added to the other.
    /// </summary>
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
       new()
       {
           ["company_uuid"] = AddressBookFieldDescriptor.CompanyName,
           ["first"] = AddressBookFieldDescriptor.FirstName,
           ["last"] = AddressBookFieldDescriptor.LastName,
           ["email"] = AddressBookFieldDescriptor.Email,
           ["phone"] = AddressBookFieldDescriptor.Phone,
           ["mobile"] = Mobile,
           ["type"] = AddressBookFieldDescriptor.ContactType
       };

    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
        new()
        {
            [AddressBookFieldDescriptor.CompanyName] = "company_uuid",
            [AddressBookFieldDescriptor.FirstName] = "first",
            [AddressBookFieldDescriptor.LastName] = "last",
            [AddressBookFieldDescriptor.Email] = "email",
            [AddressBookFieldDescriptor.Phone] = "phone",
            [Mobile] = "mobile",

            [AddressBookFieldDescriptor.ContactType] = "type"
        };

    /// <summary>
    /// A client contact needs a company, which is stored as company_uuid.
    /// </summary>
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
    [
        AddressBookFieldDescriptor.CompanyName
    ];

    public ServiceM8ClientContactRecordType(ICrmAddin addin) : base(addin, "companycontact.json", SingularName, true, false, null, false)
    {
    }

    public override System.Threading.Tasks.Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
    {
        throw new NotImplementedException();
    }
}
