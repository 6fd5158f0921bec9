using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.NetSuite
{
    internal abstract class NetSuiteEntity
    {
        internal static readonly AddressBookFieldDescriptor AddressPhone = new AddressBookFieldDescriptor("addressPhone", FieldType.Phone, FieldWellKnownName.Custom, "Address phone");
        private static readonly string[] Salutations = { "Mr", "Mrs", "Ms", "Miss", "Dr", "Prof" };

        internal abstract SuiteTalk.RecordType SuiteTalkType { get; }
        internal abstract string PluralName { get; }
        internal abstract string SingularName { get; }
        internal abstract AddressBookFieldDescriptor[] UnmodifiableFields { get; }
        internal abstract string[] SupportedRelatedRecordTypeIds { get; }
        internal NetSuiteField[] CustomFields { get; set; } = Array.Empty<NetSuiteField>();

        internal abstract bool CustomFieldApplies(SuiteTalk.EntityCustomField ecf);
        internal abstract NetSuiteRecord GetNetSuiteRecord(SuiteTalk.SearchRow record, bool includePicture);
        internal abstract IEnumerable<string> GetNames(SuiteTalk.SearchRow row);
        internal abstract SuiteTalk.SearchRecord[] GetSearches(SearchParameters search);
        internal abstract IEnumerable<string> GetPhoneNumbers(SuiteTalk.SearchRow record);
        internal abstract SuiteTalk.Record GetSuiteTalkRecord(NetSuiteRecord record, string subsidiaryId, string imageHash = null);

        // Record ids are "Singular:internalId", the form GetSearches reads back.
        protected string GetId(SuiteTalk.SearchRow row)
        {
            var basic = row.GetType().GetProperty("basic")?.GetValue(row);
            var internalId = basic?.GetType().GetProperty("internalId")?.GetValue(basic) as SuiteTalk.SearchColumnSelectField[];
            return SingularName + ":" + internalId.FirstRefId();
        }

        protected IEnumerable<AddressBookField> GetCustomFields(SuiteTalk.SearchColumnCustomField[] list)
            => CustomFields.Select(cf => new AddressBookField(cf.Descriptor, (list?.FirstOrDefault(c => c.internalId == cf.Properties.Id) as SuiteTalk.SearchColumnStringCustomField)?.searchValue));

        protected IEnumerable<string> GetCustomPhoneNumbers(SuiteTalk.SearchColumnCustomField[] list)
            => GetCustomFields(list).Select(f => f.Value as string);

        internal static string FindFieldValue(IEnumerable<AddressBookField> fields, AddressBookFieldDescriptor descriptor)
            => fields?.FirstOrDefault(f => f.Descriptor.Id == descriptor.Id)?.Value as string;

        // Splits the contact name into salutation, first and last name: "Mr John Smith" gives ("Mr", "John", "Smith").
        internal static (string, string, string) GetNameParts(IEnumerable<AddressBookField> fields)
        {
            var parts = (FindFieldValue(fields, AddressBookFieldDescriptor.ContactName) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string salutation = parts.Count > 1 && Salutations.Contains(parts[0].TrimEnd('.')) ? parts[0] : null;
            if (salutation != null)
                parts.RemoveAt(0);
            string last = parts.LastOrDefault();
            string first = parts.Count > 1 ? string.Join(" ", parts.Take(parts.Count - 1)) : null;
            return (salutation, first, last);
        }

        internal static SuiteTalk.Address GetAddress(IEnumerable<AddressBookField> fields) => new SuiteTalk.Address
        {
            addr1 = FindFieldValue(fields, AddressBookFieldDescriptor.Street),
            city = FindFieldValue(fields, AddressBookFieldDescriptor.City),
            state = FindFieldValue(fields, AddressBookFieldDescriptor.State),
            zip = FindFieldValue(fields, AddressBookFieldDescriptor.PostalCode),
        };
    }
}
