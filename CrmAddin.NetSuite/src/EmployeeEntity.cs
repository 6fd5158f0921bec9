/*
 * Converts NetSuite employee records to and from the add-in's address book records, and builds the
 * SuiteTalk searches that find them. A search row becomes a NetSuiteRecord through
 * GetNetSuiteRecord, and a NetSuiteRecord goes back out as a SuiteTalk Employee through
 * GetSuiteTalkRecord. GetSearches pairs one column set from GetColumns with each criteria object
 * from GetCriteria, and each pair becomes its own advanced search. GetCriteria starts from one
 * base criteria object and expands it into variants for custom phone fields and for other name
 * layouts, cloning through CloneSearch. The inherited CustomFields list drives the custom columns
 * requested, the custom values read back and the custom values written, all matched by internal
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.NetSuite
{
    /// <summary>
    /// Fills in the NetSuiteEntity overrides with employee values and adds three employee-only
    /// phone descriptors.
    /// </summary>
    internal class EmployeeEntity : NetSuiteEntity
    {
        #region Additional field descriptors

        /// <summary>
        /// These three descriptors are used both when reading rows and when writing records, so the
        /// same instances tie the two directions together; AltPhone is written to the employee's
        /// officePhone property.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor AltPhone = new AddressBookFieldDescriptor("employee.altPhone", FieldType.Phone, FieldWellKnownName.Custom, "Other phone", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor HomePhone = new AddressBookFieldDescriptor("employee.homePhone", FieldType.Phone, FieldWellKnownName.Custom, "Home", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor MobilePhone = new AddressBookFieldDescriptor("employee.mobilePhone", FieldType.Phone, FieldWellKnownName.Custom, "Mobile", int.MaxValue);

        #endregion

        #region Overrides

        internal override SuiteTalk.RecordType SuiteTalkType => SuiteTalk.RecordType.employee;

        internal override string PluralName => "Employees";
        internal override string SingularName => "Employee";

        /// <summary>
        /// The array is empty, so no employee field is reported as unmodifiable; keeping it in a
        /// field returns the same instance on every call.
        /// </summary>
        private readonly AddressBookFieldDescriptor[] _unmodifiableFields = [];
        internal override AddressBookFieldDescriptor[] UnmodifiableFields => _unmodifiableFields;

        /// <summary>
        /// The property pattern is false for a null field as well as for one whose
        /// appliesToEmployee is false.
        /// </summary>
        internal override bool CustomFieldApplies(SuiteTalk.EntityCustomField ecf) => ecf is { appliesToEmployee: true };

        internal override NetSuiteRecord GetNetSuiteRecord(SuiteTalk.SearchRow record, bool includePicture)
        {
            // A row of another type, or null, is replaced by an empty row; its basic is null, so
            // every field value is null and the name stays null because the "(unnamed)" fallback
            // needs basic.
            var employee = record as SuiteTalk.EmployeeSearchRow ?? new SuiteTalk.EmployeeSearchRow();

            var separator = " ";
            // Missing or empty parts are dropped before joining, so salutation "Dr", first name
            // "Ann" and no last name give "Dr Ann".
            var namesPart = new[] { employee.basic?.salutation?.FirstString(), employee.basic?.firstName?.FirstString(), employee.basic?.lastName?.FirstString() };
            var name = string.Join(separator, namesPart.Where(s => !string.IsNullOrEmpty(s)));
            if (string.IsNullOrEmpty(name))
            {
                // With no usable name parts the entity ID is shown in parentheses, so "E17"
                // becomes "(E17)"; a present basic with no entity ID gives "(unnamed)".
                name = employee.basic?.entityId?.FirstString();
                if (!string.IsNullOrEmpty(name))
                    name = $"({name})";
                else if (employee.basic != null)
                    name = "(unnamed)";
            }
            // Every standard field is added even when its value is null; AddressPhone is the
            // inherited descriptor, next to the three declared here.
            var fields = new List<AddressBookField>
            {
                new(AddressBookFieldDescriptor.City, employee.basic?.city?.FirstString()),
                new(AddressBookFieldDescriptor.ContactName, name),
                new(AddressBookFieldDescriptor.Country, SuiteTalkClient.GetCountryFromCode(employee.basic?.countryCode?.FirstString())),
                new(AddressBookFieldDescriptor.Email, employee.basic?.email?.FirstString()),
                new(AddressBookFieldDescriptor.JobTitle, employee.basic?.title?.FirstString()),
                new(AddressBookFieldDescriptor.Notes, employee.basic?.comments?.FirstString()),
                new(AddressBookFieldDescriptor.Phone, employee.basic?.phone?.FirstString()),
                new(AddressPhone, employee.basic?.addressPhone?.FirstString()),
                new(AltPhone, employee.basic?.altPhone?.FirstString()),
                new(HomePhone, employee.basic?.homePhone?.FirstString()),
                new(MobilePhone, employee.basic?.mobilePhone?.FirstString()),
                new(AddressBookFieldDescriptor.PostalCode, employee.basic?.zipCode?.FirstString()),
                new(AddressBookFieldDescriptor.State, employee.basic?.state?.FirstEnumString()),
                new(AddressBookFieldDescriptor.Street, employee.basic?.address1?.FirstString())
            };
            // The picture field is added only on request, and its value is the reference id of the
            // employee image.
            if (includePicture)
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, employee.basic?.image?.FirstRefId()));

            // Each custom field gets a value by matching its internal id against the row's custom
            // columns; the value is null when no column matches or the column is not a string
            // custom field.
            fields.AddRange(CustomFields.Select(cf =>
            {
                var fieldDescriptor = cf.Descriptor;
                var field = employee.basic?.customFieldList?.FirstOrDefault(sc => sc.internalId == cf.Properties.Id);
                return new AddressBookField(fieldDescriptor, (field as SuiteTalk.SearchColumnStringCustomField)?.searchValue);
            }));

            return new NetSuiteRecord(this, GetId(employee), fields);
        }

        /// <summary>
        /// Gives up to two names: first and last joined by a space and trimmed, and the trimmed
        /// entity ID. With both name parts missing, the lone space trims to empty and is dropped.
        /// Rows of other types give no names.
        /// </summary>
        internal override IEnumerable<string> GetNames(SuiteTalk.SearchRow row)
        {
            if (row is not SuiteTalk.EmployeeSearchRow employee) return Enumerable.Empty<string>();

            return new[]
            {
                $"{employee.basic?.firstName?.FirstString()} {employee.basic?.lastName?.FirstString()}".Trim(),
                employee.basic?.entityId?.FirstString()?.Trim()
            }.Where(n => !string.IsNullOrWhiteSpace(n));
        }

        /// <summary>
        /// Every search shares the same columns object. An empty criteria array, as for an ID of
        /// another entity type, gives no searches at all.
        /// </summary>
        internal override SuiteTalk.SearchRecord[] GetSearches(SearchParameters search)
        {
            var columns = GetColumns(CustomFields);
            var searches = GetCriteria(search)
                .Select(c => new SuiteTalk.EmployeeSearchAdvanced { columns = columns, criteria = c }).ToArray();
            return searches;
        }

        #endregion

        #region Static methods (NetSuite-specific)

        /// <summary>
        /// Builds a new basic criteria object so that setting a property on the clone leaves the
        /// source search unchanged. It assigns the same criterion values as the source. Properties
        /// not listed here are not carried over. search.basic must not be null, which holds for the
        /// searches built in GetCriteria.
        /// </summary>
        private static SuiteTalk.EmployeeSearch CloneSearch(SuiteTalk.EmployeeSearch search)
        {
            return new SuiteTalk.EmployeeSearch
            {
                basic = new SuiteTalk.EmployeeSearchBasic
                {
                    internalIdNumber = search.basic.internalIdNumber,
                    phone = search.basic.phone,
                    email = search.basic.email,
                    comments = search.basic.comments,
                    address = search.basic.address,
                    firstName = search.basic.firstName,
                    lastName = search.basic.lastName,
                    entityId = search.basic.entityId,
                    customFieldList = search.basic.customFieldList
                }
            };
        }

        /// <summary>
        /// Requests one value per column, including columns GetNetSuiteRecord never reads, such as
        /// dateCreated, fax and level. One string custom column is added per custom field, in
        /// CustomFields order.
        /// </summary>
        private static SuiteTalk.EmployeeSearchRow GetColumns(IEnumerable<NetSuiteField> customFields)
        {
            var columns = new SuiteTalk.EmployeeSearchRow
            {
                basic = new SuiteTalk.EmployeeSearchRowBasic
                {
                    address1 = SuiteTalkClient.OneStringField,
                    addressPhone = SuiteTalkClient.OneStringField,
                    altPhone = SuiteTalkClient.OneStringField,
                    city = SuiteTalkClient.OneStringField,
                    comments = SuiteTalkClient.OneStringField,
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
                    level = SuiteTalkClient.OneEnumField,
                    mobilePhone = SuiteTalkClient.OneStringField,
                    phone = SuiteTalkClient.OneStringField,
                    salutation = SuiteTalkClient.OneStringField,
                    state = SuiteTalkClient.OneEnumField,
                    title = SuiteTalkClient.OneStringField,
                    zipCode = SuiteTalkClient.OneStringField,
                    customFieldList = customFields.Select(cf => new SuiteTalk.SearchColumnStringCustomField { internalId = cf.Properties.Id }).ToArray()
                }
            };

            // The file join adds the type, id and URL of the linked file record next to the
            // employee columns.
            columns.fileJoin = new SuiteTalk.FileSearchRowBasic
            {
                fileType = SuiteTalkClient.OneEnumField,
                internalId = SuiteTalkClient.OneSelectField,
                url = SuiteTalkClient.OneStringField
            };

            return columns;
        }

        #endregion

        #region Methods that build NetSuite "search" objects from the specified arguments

        private SuiteTalk.EmployeeSearch[] GetCriteria(SearchParameters search)
        {
            // If "search" is null, use a single search without criteria.
            // If "search" is not null but the ID has a value, search for the specified record.
            // Otherwise, base the search criteria on the information provided in the parameters object.

            if (search == null)
                return [
                    new SuiteTalk.EmployeeSearch()
                ];

            var searchId = search.Id;
            // Only IDs of the form "Employee:<id>" are searched: "Employee:42" becomes "42". Any
            // other non-empty ID returns no criteria.
            if (!string.IsNullOrEmpty(searchId))
            {
                if (searchId.StartsWith("Employee:", StringComparison.Ordinal))
                    searchId = searchId[(searchId.IndexOf(':') + 1)..];
                else
                    return [];
            }

            var searches = new List<SuiteTalk.EmployeeSearch>
            {
                new()
                {
                    basic = new SuiteTalk.EmployeeSearchBasic()
                    {
                        internalIdNumber = SuiteTalkClient.StringEqualsLong(searchId),
                        email = SuiteTalkClient.Contains(search.EmailAddress),
                        address = SuiteTalkClient.Contains(string.Join(" ", search.Places ?? Enumerable.Empty<string>())),
                        comments = SuiteTalkClient.Contains(string.Join(" ", search.Others ?? Enumerable.Empty<string>())),
                    }
                }
            };

            // Each custom field gets its own variant that matches the digits against that field
            // alone. The variants are cloned before the standard phone criterion is set on the
            // base search, so they do not also require a match on the phone field.
            var tel = search.TelephoneNumber?.SearchDigits;
            if (!string.IsNullOrEmpty(tel))
            {
                // Custom phone number fields are often of type string.
                searches.AddRange(CustomFields
                    .Select(cf =>
                    {
                        var search = CloneSearch(searches[0]);
                        search.basic.customFieldList = new SuiteTalk.SearchStringCustomField[]
                        {
                            new()
                            {
                                internalId = cf.Properties.Id,
                                @operator = SuiteTalk.SearchStringFieldOperator.contains,
                                operatorSpecified = true,
                                searchValue = tel
                            }
                        };
                        return search;
                    })
                    .ToArray());

                searches[0].basic.phone = SuiteTalkClient.Contains(tel);
            }

            // With names ["Joe", "M", "Doe"], the first name is "Joe", the last name is "Doe"
            // because the middle part is skipped, and the full name is "Joe M Doe".
            var firstname = SuiteTalkClient.Contains(search.Names?.FirstOrDefault());
            // A single name gives no last name, so it is still matched as a first name alone.
            var lastname = SuiteTalkClient.Contains(search.Names?.Skip(1).LastOrDefault());
            // Blank names are left out of the joined full name used for the entity ID variant.
            var fullname = SuiteTalkClient.Contains(string.Join(" ", search.Names?.Where(n => !string.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>()));
            // The first and last name criteria are set on every search built so far, including
            // each custom phone variant.
            if (firstname != null)
            {
                foreach (var s in searches)
                {
                    s.basic.firstName = firstname;
                    s.basic.lastName = lastname;
                }

                // The search "Joe Doe" is presumably "Joe" as the first name and "Doe" as the last name.
                // Sometimes it could be "Joe Doe" as the last name and no first name at all.
                // Sometimes it could be "Joe" as the first name and "Doe" as a middle name.
                // Some organizations store the first name in the last name field.
                var first = searches.Select(s =>
                {
                    var search = CloneSearch(s);
                    search.basic.firstName = null;
                    search.basic.lastName = firstname;
                    return search;
                }).ToArray();

                // Both variant sets are built from the searches as they stood before either set
                // was added.
                var second = searches.Select(s =>
                {
                    // Variant that matches the joined non-blank names against the entity ID, with
                    // no first-name or last-name criterion.
                    var search = CloneSearch(s);
                    search.basic.firstName = null;
                    search.basic.lastName = null;
                    search.basic.entityId = fullname;
                    return search;
                }).ToArray();

                // The list ends as the originals, then the last-name variants, then the entity ID
                // variants, so it triples. For example, one base search plus two custom phone
                // variants gives three searches, and nine after this step.
                searches.AddRange(first);
                searches.AddRange(second);
            }

            return [.. searches];
        }

        #endregion

        /// <summary>
        /// Gathers every value from the five standard phone columns plus the custom phone values,
        /// skipping null columns, and drops null or empty numbers; rows of other types give none.
        /// </summary>
        internal override IEnumerable<string> GetPhoneNumbers(SuiteTalk.SearchRow record)
        {
            if (record is not SuiteTalk.EmployeeSearchRow employee) return Enumerable.Empty<string>();

            var standard = new[]
            {
                employee.basic?.addressPhone,
                employee.basic?.altPhone,
                employee.basic?.homePhone,
                employee.basic?.mobilePhone,
                employee.basic?.phone
            }.Where(sc => sc != null).SelectMany(sc => sc?.Select(f => f?.searchValue));

            var custom = GetCustomPhoneNumbers(employee.basic?.customFieldList);

            return (standard.Concat(custom) ?? Enumerable.Empty<string>()).Where(t => !string.IsNullOrEmpty(t));
        }

        /// <summary>
        /// Builds an Employee with a single address book entry from the record's address fields.
        /// The name parts come from GetNameParts. The subsidiary reference is set only when an id
        /// is given. Each custom field is written as a string value under its internal id.
        /// </summary>
        internal override SuiteTalk.Record GetSuiteTalkRecord(NetSuiteRecord record, string? subsidiaryId, string? imageHash = null)
        {
            var (salutation, firstName, lastName) = GetNameParts(record.Fields);
            var employee = new SuiteTalk.Employee
            {
                addressbookList = new SuiteTalk.EmployeeAddressbookList
                {
                    addressbook = [
                            new()
                            {
                                addressbookAddress = GetAddress(record.Fields),
                        }
                    ]
                },
                subsidiary = string.IsNullOrEmpty(subsidiaryId) ? null : new SuiteTalk.RecordRef { internalId = subsidiaryId },
                comments = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Notes),
                customFieldList = CustomFields.Select(cf => new SuiteTalk.StringCustomFieldRef
                {
                    internalId = cf.Properties.Id,
                    value = FindFieldValue(record.Fields, cf.Descriptor)
                }).ToArray(),
                email = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Email),
                firstName = firstName,
                homePhone = FindFieldValue(record.Fields, HomePhone),
                internalId = record.Id,
                image = imageHash == null ? null : new SuiteTalk.RecordRef
                {
                    type = SuiteTalk.RecordType.file,
                    typeSpecified = true,
                    internalId = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Picture),
                    externalId = imageHash
                },
                lastName = lastName,
                mobilePhone = FindFieldValue(record.Fields, MobilePhone),
                officePhone = FindFieldValue(record.Fields, AltPhone),
                phone = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Phone),
                salutation = salutation,
                title = FindFieldValue(record.Fields, AddressBookFieldDescriptor.JobTitle),
            };

            return employee;
        }

        /// <summary>
        /// Lists the related record type ids for employees; the list is fixed when the entity is
        /// created.
        /// </summary>
        internal override string[] SupportedRelatedRecordTypeIds { get; } = [ "Message", "Case", "Note", "Call", "Task", "Event" ];
    }
}
