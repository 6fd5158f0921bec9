using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ServiceM8.Api;

/// <summary>
/// Describes staff records for the add-in's address book layer. It names the API resource and the
/// id format, and it holds the two maps between JSON properties and address-book fields. It also
/// lists the fields a new staff record must have. Unlike the contact types, a staff record has no
/// company or job link. Its id comes straight from the base class without an added suffix.
/// </summary>
internal class ServiceM8StaffRecordType : CrmRecordType
{
    internal static string SingularName => "Staff Member";

    internal static string PluralName => SingularName + "s";

    public override bool SupportsCreatePhoneActivityAndShow => false;

    protected override string IdFormat => "staff:{0}";

    protected override string IdProperty => "uuid";

    /// <summary>
    /// This is a separate descriptor cloned from Phone and renamed. It is the only phone-like field
    /// mapped for staff.
    /// </summary>
    internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

    /// <summary>
    /// status_message is shown as the Notes field. Both maps are exact inverses and must be kept in
    /// step.
    /// </summary>
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
        new()
        {
            ["first"] = AddressBookFieldDescriptor.FirstName,
            ["last"] = AddressBookFieldDescriptor.LastName,
            ["email"] = AddressBookFieldDescriptor.Email,
            ["mobile"] = Mobile,
            ["status_message"] = AddressBookFieldDescriptor.Notes,
            ["job_title"] = AddressBookFieldDescriptor.JobTitle
        };

    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
        new()
        {
            [AddressBookFieldDescriptor.FirstName] = "first",
            [AddressBookFieldDescriptor.LastName] = "last",
            [AddressBookFieldDescriptor.Email] = "email",
            [Mobile] = "mobile",
            [AddressBookFieldDescriptor.Notes] = "status_message",
            [AddressBookFieldDescriptor.JobTitle] = "job_title"
        };

    /// <summary>
    /// First name, last name and email are all required, while the other mapped fields are
    /// optional.
    /// </summary>
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
    [
        AddressBookFieldDescriptor.FirstName,
        AddressBookFieldDescriptor.LastName,
        AddressBookFieldDescriptor.Email
    ];

    public ServiceM8StaffRecordType(ICrmAddin addin) : base(addin, "staff.json", SingularName, true, false, null, false)
    {
    }

    public override System.Threading.Tasks.Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
    {
        throw new NotImplementedException();
    }
}
