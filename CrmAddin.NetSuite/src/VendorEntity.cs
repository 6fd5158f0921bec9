/*
 * Converts NetSuite vendors between SuiteTalk search rows and records and the add-in's
 * address-book field lists, and builds the vendor searches. GetSearches pairs every criteria set
 * from GetCriteria with one column selection from GetColumns. GetNetSuiteRecord, GetNames and
 * GetPhoneNumbers read the VendorSearchRow results. GetSuiteTalkRecord turns a field list back
 * into a Vendor for writing. Custom fields from the inherited CustomFields list are matched by
 * their Properties.Id throughout, in the columns, the phone criteria, the read-back and the write
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.NetSuite.SuiteTalk;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.NetSuite
{
    internal class VendorEntity : NetSuiteEntity
    {
        /// <summary>
        /// Vendor-specific phone descriptors whose "vendor." keys keep them apart from the shared
        /// AddressBookFieldDescriptor set; the same static instances are used when reading rows and
        /// when writing records, so lookups by descriptor match.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor AltPhone = new("vendor.altPhone", FieldType.Phone,
            FieldWellKnownName.Custom, "Other phone", int.MaxValue);

        /// <summary>
        /// Backing array for UnmodifiableFields; it can reference the static AltPhone because
        /// static fields are initialised before any instance is built.
        /// </summary>
        private readonly AddressBookFieldDescriptor[] _unmodifiableFields =
        {
            AltPhone
        };

        internal static readonly AddressBookFieldDescriptor HomePhone = new("vendor.homePhone",
            FieldType.Phone, FieldWellKnownName.Custom, "Home", int.MaxValue);

        internal static readonly AddressBookFieldDescriptor MobilePhone = new("vendor.mobilePhone",
            FieldType.Phone, FieldWellKnownName.Custom, "Mobile", int.MaxValue);

        internal override RecordType SuiteTalkType => RecordType.vendor;
        internal override string PluralName => "Vendors";
        internal override string SingularName => "Vendor";

        internal override string[] SupportedRelatedRecordTypeIds { get; } =
            { "Message", "Note", "Contact", "Call", "Task", "Event" };

        internal override AddressBookFieldDescriptor[] UnmodifiableFields => _unmodifiableFields;

        /// <summary>
        /// A null custom field yields false rather than throwing.
        /// </summary>
        internal override bool CustomFieldApplies(EntityCustomField ecf)
        {
            return ecf != null && ecf.appliesToVendor;
        }

        internal override NetSuiteRecord GetNetSuiteRecord(SearchRow record, bool includePicture)
        {
            // A null or non-vendor row is replaced by an empty row, so every field below reads as
            // null instead of throwing.
            var vendor = record as VendorSearchRow ?? new VendorSearchRow();

            var leading = " ";
            var space = new[]
            {
                vendor.basic?.salutation?.FirstString(), vendor.basic?.firstName?.FirstString(),
                vendor.basic?.lastName?.FirstString()
            };
            // Empty name parts are dropped before joining, e.g. salutation "Mr", first name "Ann"
            // and a null last name give "Mr Ann" with no stray spaces.
            var fields = string.Join(leading, space.Where(s => !string.IsNullOrEmpty(s)));

            var list = new List<AddressBookField>
            {
                new(AddressBookFieldDescriptor.City, vendor.basic?.city?.FirstString()),
                new(AddressBookFieldDescriptor.CompanyName, vendor.basic?.companyName?.FirstString()),
                new(AddressBookFieldDescriptor.ContactName, fields),
                new(AddressBookFieldDescriptor.Country,
                    SuiteTalkClient.GetCountryFromCode(vendor.basic?.countryCode?.FirstString())),
                new(AddressBookFieldDescriptor.Email, vendor.basic?.email?.FirstString()),
                new(AddressBookFieldDescriptor.JobTitle, vendor.basic?.title?.FirstString()),
                new(AddressBookFieldDescriptor.Notes, vendor.basic?.comments?.FirstString()),
                new(AddressBookFieldDescriptor.Phone, vendor.basic?.phone?.FirstString()),
                new(AddressPhone, vendor.basic?.addressPhone?.FirstString()),
                new(AltPhone, vendor.basic?.altPhone?.FirstString()),
                new(HomePhone, vendor.basic?.homePhone?.FirstString()),
                new(MobilePhone, vendor.basic?.mobilePhone?.FirstString()),
                new(AddressBookFieldDescriptor.PostalCode, vendor.basic?.zipCode?.FirstString()),
                new(AddressBookFieldDescriptor.State, vendor.basic?.state?.FirstString()),
                new(AddressBookFieldDescriptor.Street, vendor.basic?.address1?.FirstString()),
                new(AddressBookFieldDescriptor.Website, vendor.basic?.url?.FirstString())
            };

            if (includePicture)
                list.Add(new AddressBookField(AddressBookFieldDescriptor.Picture,
                    vendor.basic?.image?.FirstRefId()));

            // Each custom field is filled by finding the result column whose internalId equals the
            // field's Properties.Id; a missing column or one of another column type gives a null
            // value.
            list.AddRange(CustomFields.Select(cf => new AddressBookField(cf.Descriptor,
                (vendor.basic?.customFieldList?.FirstOrDefault(sc => sc.internalId == cf.Properties.Id) as
                    SearchColumnStringCustomField)?.searchValue)));
            return new NetSuiteRecord(this, GetId(vendor), list);
        }

        internal override IEnumerable<string> GetNames(SearchRow row)
        {
            // Non-vendor rows yield no names at all.
            if (!(row is VendorSearchRow vendor)) return Enumerable.Empty<string>();
            // Concatenation treats null as empty, so first "Ann" and last null give "Ann " trimmed
            // to "Ann"; both null give " ", which trims to "" and is filtered out below.
            var fullName = (vendor.basic?.firstName?.FirstString() + " " + vendor.basic?.lastName?.FirstString())
                .Trim();
            return new[] { fullName, vendor.basic?.companyName?.FirstString()?.Trim() }.Where(n =>
                !string.IsNullOrWhiteSpace(n));
        }

        internal override SearchRecord[] GetSearches(SearchParameters search)
        {
            // One columns object is built and shared by every search in the returned array.
            var columns = GetColumns(CustomFields);

            var searches = GetCriteria(search).Select(c => new VendorSearchAdvanced
                    { columns = columns, criteria = c })
                .ToArray();

            return searches;
        }

        /// <summary>
        /// Copies only the listed criteria into a new basic object, so setting a property on the
        /// clone's basic leaves the original's basic unchanged; the criteria objects themselves are
        /// shared by reference.
        /// </summary>
        private static VendorSearch CloneSearch(VendorSearch search)
        {
            return new VendorSearch
            {
                basic = new VendorSearchBasic
                {
                    internalIdNumber = search.basic.internalIdNumber,
                    phone = search.basic.phone,
                    email = search.basic.email,
                    comments = search.basic.comments,
                    firstName = search.basic.firstName,
                    lastName = search.basic.lastName,
                    entityId = search.basic.entityId,
                    address = search.basic.address,
                    customFieldList = search.basic.customFieldList,
                    url = search.basic.url
                }
            };
        }

        /// <summary>
        /// Requests one value per column, plus one string column per custom field keyed by its
        /// Properties.Id so GetNetSuiteRecord can find it again.
        /// </summary>
        private static VendorSearchRow GetColumns(IEnumerable<NetSuiteField> customFields)
        {
            var columns = new VendorSearchRow
            {
                basic = new VendorSearchRowBasic
                {
                    address1 = SuiteTalkClient.OneStringField,
                    addressPhone = SuiteTalkClient.OneStringField,
                    altPhone = SuiteTalkClient.OneStringField,
                    city = SuiteTalkClient.OneStringField,
                    comments = SuiteTalkClient.OneStringField,
                    companyName = SuiteTalkClient.OneStringField,
                    countryCode = SuiteTalkClient.OneStringField,
                    dateCreated = SuiteTalkClient.OneDateField,
                    email = SuiteTalkClient.OneStringField,
                    entityId = SuiteTalkClient.OneStringField,
                    entityNumber = SuiteTalkClient.OneLongField,
                    fax = SuiteTalkClient.OneStringField,
                    firstName = SuiteTalkClient.OneStringField,
                    homePhone = SuiteTalkClient.OneStringField,
                    image = SuiteTalkClient.OneSelectField,
                    internalId = SuiteTalkClient.OneSelectField,
                    isInactive = SuiteTalkClient.OneBoolField,
                    lastModifiedDate = SuiteTalkClient.OneDateField,
                    lastName = SuiteTalkClient.OneStringField,
                    mobilePhone = SuiteTalkClient.OneStringField,
                    phone = SuiteTalkClient.OneStringField,
                    salutation = SuiteTalkClient.OneStringField,
                    state = SuiteTalkClient.OneStringField,
                    title = SuiteTalkClient.OneStringField,
                    url = SuiteTalkClient.OneStringField,
                    zipCode = SuiteTalkClient.OneStringField,
                    customFieldList = customFields.Select(cf => new SearchColumnStringCustomField
                            { internalId = cf.Properties.Id }).
                        ToArray()
                }
            };

            return columns;
        }

        private VendorSearch[] GetCriteria(SearchParameters search)
        {
            // Without parameters a single search with no criteria is returned.
            if (search == null) return new[] { new VendorSearch() };

            var id = search.Id;
            if (!string.IsNullOrEmpty(id))
            {
                // An id of a different prefix means no vendor can match, so no searches are
                // issued; "Vendor:123" becomes "123".
                if (!id.StartsWith("Vendor:", StringComparison.Ordinal)) return Array.Empty<VendorSearch>();
                id = id.Substring(id.IndexOf(':') + 1);
            }

            // The first search carries the id, email and place criteria; every later search is
            // cloned from existing ones and so inherits them.
            var searches = new List<VendorSearch>
            {
                new()
                {
                    basic = new VendorSearchBasic
                    {
                        internalIdNumber = SuiteTalkClient.StringEqualsLong(id),
                        email = SuiteTalkClient.Contains(search.EmailAddress),
                        address = SuiteTalkClient.Contains(string.Join(" ", search.Places ?? Enumerable.Empty<string>()))
                    }
                }
            };

            var tel = search.TelephoneNumber?.SearchDigits;
            if (!string.IsNullOrEmpty(tel))
            {
                searches.AddRange(CustomFields.Select(cf =>
                {
                    var clone = CloneSearch(searches[0]);
                    clone.basic.customFieldList = new SearchCustomField[]
                    {
                        new SearchStringCustomField
                        {
                            internalId = cf.Properties.Id, @operator = SearchStringFieldOperator.contains, operatorSpecified = true, searchValue = tel
                        }
                    };
                    return clone;
                }).ToArray());
                searches[0].basic.phone = SuiteTalkClient.Contains(tel);
            }

            // Names are tried three ways: all names joined against entityId, the first name
            // against firstName, and the last name against lastName, in separate searches.
            var entityId = SuiteTalkClient.Contains(string.Join(" ", search.Names ?? Enumerable.Empty<string>()));
            var firstname = SuiteTalkClient.Contains(search.Names?.FirstOrDefault());
            var lastname = SuiteTalkClient.Contains(search.Names?.LastOrDefault());

            // Each existing search gets the entityId criterion, then gains two clones with it
            // cleared, so the search count triples.
            if (entityId != null)
            {
                foreach (var vendorSearch in searches)
                    vendorSearch.basic.entityId = entityId;
                var firsties = searches.Select(s =>
                {
                    var ss = CloneSearch(s);
                    ss.basic.entityId = null;
                    ss.basic.firstName = firstname;
                    return ss;
                }).ToArray();
                var lasties = searches.Select(s =>
                {
                    var ss = CloneSearch(s);
                    ss.basic.entityId = null;
                    ss.basic.lastName = lastname;
                    return ss;
                }).ToArray();
                searches.AddRange(firsties);
                searches.AddRange(lasties);
            }

            // The joined "others" are matched against url, and against comments in clones, which
            // doubles the count; for example, two custom fields, a phone number, names and others
            // give (1+2)·3·2 = 18 searches.
            var other = SuiteTalkClient.Contains(string.Join(" ", search.Others ?? Enumerable.Empty<string>()));
            if (other != null)
            {
                foreach (var vendorSearch in searches)
                    vendorSearch.basic.url = other;
                var urlless = searches.Select(s =>
                {
                    var ss = CloneSearch(s);
                    ss.basic.url = null;
                    ss.basic.comments = other;
                    return ss;
                }).ToArray();
                searches.AddRange(urlless);
            }

            return searches.ToArray();
        }

        internal override IEnumerable<string> GetPhoneNumbers(SearchRow record)
        {
            // Non-vendor rows contribute no numbers.
            if (!(record is VendorSearchRow v)) return Enumerable.Empty<string>();
            // Collects the values of every standard phone column, skipping columns absent from the
            // row.
            var tels = new[]
                {
                    v.basic?.addressPhone, v.basic?.altPhone, v.basic?.homePhone, v.basic?.mobilePhone,
                    v.basic?.phone
                }
                .Where(sc => sc != null)
                .SelectMany(sc => sc?.Select(f => f?.searchValue));
            // Custom-field phone values are appended, and null or empty entries from either source
            // are removed.
            return tels?.Concat(GetCustomPhoneNumbers(v.basic?.customFieldList))?.Where(t => !string.IsNullOrEmpty(t)) ??
                   Enumerable.Empty<string>();
        }

        internal override Record GetSuiteTalkRecord(NetSuiteRecord record, string subsidiaryId,
            string imageHash = null)
        {
            // The vendor is treated as a person when any of prefix, first or last name is
            // non-empty.
            var (namePrefix, firstName, lastName) = GetNameParts(record.Fields);
            var isPerson = !string.IsNullOrEmpty(namePrefix + firstName + lastName);

            // Builds a single address book entry from the record's address fields.
            var vendor = new Vendor
            {
                addressbookList = new VendorAddressbookList
                {
                    addressbook = new[]
                    {
                        new VendorAddressbook { addressbookAddress = GetAddress(record.Fields) }
                    }
                },
                subsidiary = string.IsNullOrEmpty(subsidiaryId) ? null : new RecordRef { internalId = subsidiaryId },
                isPerson = isPerson,
                isPersonSpecified = true,
                comments = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Notes),
                companyName = FindFieldValue(record.Fields, AddressBookFieldDescriptor.CompanyName),
                customFieldList = CustomFields.Select(cf => new StringCustomFieldRef
                {
                    internalId = cf.Properties.Id,
                    value = FindFieldValue(record.Fields, cf.Descriptor)
                }).Where(scfr => !string.IsNullOrEmpty(scfr.value)).ToArray(),
                email = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Email),
                firstName = firstName,
                homePhone = isPerson ? FindFieldValue(record.Fields, HomePhone) : null,
                internalId = record.Id,
                image = imageHash == null
                    ? null
                    : new RecordRef
                    {
                        type = RecordType.file,
                        typeSpecified = true,
                        internalId = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Picture),
                        externalId = imageHash
                    },
                lastName = lastName,
                mobilePhone = FindFieldValue(record.Fields, MobilePhone),
                altPhone = FindFieldValue(record.Fields, AltPhone),
                phone = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Phone),
                // Assuming it's a person's name prefix
                salutation = namePrefix,
                title = FindFieldValue(record.Fields, AddressBookFieldDescriptor.JobTitle),
                url = isPerson ? null : FindFieldValue(record.Fields, AddressBookFieldDescriptor.Website)
            };

            return vendor;
        }
    }
}
