/*
 * Maps NetSuite customers to and from the add-in's address book records. GetSearches pairs the
 * columns from GetColumns with every criteria variant from GetCriteria. Rows that come back are
 * read by GetNetSuiteRecord, GetNames and GetPhoneNumbers, and GetSuiteTalkRecord turns an edited
 * record back into a SuiteTalk Customer. GetCriteria spreads alternative matches over cloned
 * searches, each clone carrying one extra criterion, so the number of searches multiplies with the
 * parameters supplied. Entries of CustomFields run through every path and are matched to SuiteTalk
 * columns and refs by their Properties.Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.NetSuite
{
    /// <summary>
    /// Customer-specific NetSuiteEntity: it fixes the SuiteTalk record type, the customer-only
    /// phone descriptors and which custom fields apply.
    /// </summary>
    class CustomerEntity : NetSuiteEntity
    {
        /// <summary>
        /// The three extra phone descriptors are filled from the matching search columns in
        /// GetNetSuiteRecord and read by GetPhoneNumbers; AltPhone is also listed as unmodifiable
        /// and is never written back by GetSuiteTalkRecord.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor AltPhone = new AddressBookFieldDescriptor("customer.altPhone", FieldType.Phone, FieldWellKnownName.Custom, "Other phone");
        internal static readonly AddressBookFieldDescriptor HomePhone = new AddressBookFieldDescriptor("customer.homePhone", FieldType.Phone, FieldWellKnownName.Custom, "Home");
        internal static readonly AddressBookFieldDescriptor MobilePhone = new AddressBookFieldDescriptor("customer.mobilePhone", FieldType.Phone, FieldWellKnownName.Custom, "Mobile");
        internal override string[] SupportedRelatedRecordTypeIds { get; } = new[] { "Message", "Case", "Note", "Opportunity", "Contact", "Customer", "Call", "Task", "Event" };
        internal override SuiteTalk.RecordType SuiteTalkType => SuiteTalk.RecordType.customer;

        internal override string PluralName => "Customers";

        internal override string SingularName => "Customer";

        /// <summary>
        /// The property returns this same array instance on every call, so a caller that changed an
        /// element would change it for this entity. GetSuiteTalkRecord writes neither AltPhone nor
        /// the stage behind ContactType.
        /// </summary>
        readonly AddressBookFieldDescriptor[] _unmodifiableFields = new AddressBookFieldDescriptor[] { AltPhone, AddressBookFieldDescriptor.ContactType };

        internal override AddressBookFieldDescriptor[] UnmodifiableFields => _unmodifiableFields;

        /// <summary>
        /// A null custom field gives false; otherwise only fields flagged for customers are used.
        /// </summary>
        internal override bool CustomFieldApplies(SuiteTalk.EntityCustomField ecf)
            => ecf != null && ecf.appliesToCustomer;

        /// <summary>
        /// Drops the first character and upper-cases the second with the current culture, so "abc"
        /// becomes "Bc". Null or empty input gives null.
        /// </summary>
        private static string CustomerStageEnumStringToDisplayString(string enumString)
        {
            return string.IsNullOrEmpty(enumString)
                ? null
                : char.ToUpper(enumString[1], System.Globalization.CultureInfo.CurrentCulture) + enumString.Substring(2);
        }

        /// <summary>
        /// A row of any other type is replaced by an empty CustomerSearchRow, so every standard
        /// field comes out null rather than throwing.
        /// </summary>
        internal override NetSuiteRecord GetNetSuiteRecord(SuiteTalk.SearchRow record, bool includePicture)
        {
            var customer = record as SuiteTalk.CustomerSearchRow ?? new SuiteTalk.CustomerSearchRow();
            string sep = " ";
            // Blank name parts are skipped before joining, so salutation "Mr", no first name and
            // last name "Smith" give "Mr Smith", not "Mr  Smith".
            var nameParts = new[] { customer.basic?.salutation?.FirstString(), customer.basic?.firstName?.FirstString(), customer.basic?.lastName?.FirstString() };
            string name = string.Join(sep, nameParts.Where(s => !string.IsNullOrEmpty(s)));

            var fields = new List<AddressBookField>();

            fields.Add(new AddressBookField(AddressBookFieldDescriptor.City, customer.basic?.city?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.CompanyName, customer.basic?.companyName?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.ContactName, name));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.ContactType, CustomerStageEnumStringToDisplayString(customer.basic?.stage?.FirstEnumString())));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Country, SuiteTalkClient.GetCountryFromCode(customer.basic?.countryCode?.FirstString())));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Email, customer.basic?.email?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Notes, customer.basic?.comments?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Phone, customer.basic?.phone?.FirstString()));
            fields.Add(new AddressBookField(AddressPhone, customer.basic?.addressPhone?.FirstString()));
            fields.Add(new AddressBookField(AltPhone, customer.basic?.altPhone?.FirstString()));
            fields.Add(new AddressBookField(HomePhone, customer.basic?.homePhone?.FirstString()));
            fields.Add(new AddressBookField(MobilePhone, customer.basic?.mobilePhone?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.PostalCode, customer.basic?.zipCode?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.State, customer.basic?.state?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Street, customer.basic?.address1?.FirstString()));
            fields.Add(new AddressBookField(AddressBookFieldDescriptor.Website, customer.basic?.url?.FirstString()));
            // The Picture field is added only on request; when it is added, its value is the image
            // reference id and not image data.
            if (includePicture)
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, customer.basic?.image?.FirstRefId()));

            // One field per custom field, in CustomFields order. The value is taken only when the
            // column with the same internal id is a string custom field; a missing column or one
            // of another type yields a null value.
            fields.AddRange(CustomFields.Select(cf => {
                AddressBookFieldDescriptor descriptor = cf.Descriptor;
                var sc = customer.basic?.customFieldList?.FirstOrDefault(sc => sc.internalId == cf.Properties.Id);
                return new AddressBookField(descriptor, (sc as SuiteTalk.SearchColumnStringCustomField)?.searchValue);
            }));

            return new NetSuiteRecord(this, GetId(customer), fields);
        }

        /// <summary>
        /// Yields at most two names, the trimmed company name and "first last". With only a last
        /// name of "Smith", the string " Smith" trims to "Smith". Whitespace-only results are
        /// dropped, and a non-customer row gives none.
        /// </summary>
        internal override IEnumerable<string> GetNames(SuiteTalk.SearchRow row)
        {
            if (row is not SuiteTalk.CustomerSearchRow customer)
            {
                return Array.Empty<string>();
            }
            return new[]
            {
                customer.basic?.companyName?.FirstString()?.Trim(),
                 $"{customer.basic?.firstName?.FirstString()} {customer.basic?.lastName?.FirstString()}".Trim(),}
            .Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
        }

        /// <summary>
        /// Every advanced search shares the same columns object. When GetCriteria returns no
        /// criteria, for example for an id of another record type, no searches are produced.
        /// </summary>
        internal override SuiteTalk.SearchRecord[] GetSearches(SearchParameters search)
        {
            var columns = GetColumns(CustomFields);

            SuiteTalk.SearchRecord[] searches = GetCriteria(search).Select(c => new SuiteTalk.CustomerSearchAdvanced { columns = columns, criteria = c}).ToArray();

            return searches;
        }

        /// <summary>
        /// Copies only the criteria that GetCriteria sets, keeping the fields shared by reference,
        /// so a clone differs from its source only in fields assigned to it afterwards.
        /// </summary>
        private static SuiteTalk.CustomerSearch CloneSearch(SuiteTalk.CustomerSearch search)
        {
            return new SuiteTalk.CustomerSearch
            {
                basic = new SuiteTalk.CustomerSearchBasic
                {
                    internalIdNumber = search.basic.internalIdNumber,
                    phone = search.basic.phone,
                    customFieldList = search.basic.customFieldList,
                    email = search.basic.email,
                    comments = search.basic.comments,
                    url = search.basic.url,
                    address = search.basic.address,
                    firstName = search.basic.firstName,
                    lastName = search.basic.lastName,
                    companyName = search.basic.companyName
                },
            };
        }

        /// <summary>
        /// Selects which columns come back on each row. Each custom field gets a string column
        /// keyed by its internal id, which is how GetNetSuiteRecord later finds its value. The file
        /// join requests the linked file's type, id and url.
        /// </summary>
        private static SuiteTalk.CustomerSearchRow GetColumns(IEnumerable<NetSuiteField> customFields)
        {
            var result = new SuiteTalk.CustomerSearchRow()
            {

                basic = new SuiteTalk.CustomerSearchRowBasic
                {
                    address1 = SuiteTalkClient.OneStringField,
                    addressPhone = SuiteTalkClient.OneStringField,
                    altPhone = SuiteTalkClient.OneStringField,
                    category = SuiteTalkClient.OneSelectField,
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
                    isPerson = SuiteTalkClient.OneBoolField,
                    isInactive = SuiteTalkClient.OneBoolField,
                    lastModifiedDate = SuiteTalkClient.OneDateField,
                    lastName = SuiteTalkClient.OneStringField,
                    level = SuiteTalkClient.OneEnumField,
                    mobilePhone = SuiteTalkClient.OneStringField,
                    phone = SuiteTalkClient.OneStringField,
                    salutation = SuiteTalkClient.OneStringField,
                    state = SuiteTalkClient.OneStringField,
                    stage = SuiteTalkClient.OneEnumField,
                    title = SuiteTalkClient.OneStringField,
                    url = SuiteTalkClient.OneStringField,
                    zipCode = SuiteTalkClient.OneStringField,
                    customFieldList = customFields.Select(cf => new SuiteTalk.SearchColumnStringCustomField { internalId = cf.Properties.Id }).ToArray(),
                },
                fileJoin = new SuiteTalk.FileSearchRowBasic
                {
                    fileType = SuiteTalkClient.OneEnumField,
                    internalId = SuiteTalkClient.OneSelectField,
                    url = SuiteTalkClient.OneStringField,
                }
            };

            return result;
        }

        /// <summary>
        /// A null parameter set gives one search with no criteria at all. Every other path builds
        /// searches that have a basic part, which CloneSearch relies on.
        /// </summary>
        private SuiteTalk.CustomerSearch[] GetCriteria(SearchParameters search)
        {
            if (search is null)
            {
                return new[] { new SuiteTalk.CustomerSearch() };
            }

            string id = search.Id;
            // An id must carry the customer prefix; "Customer:123" is reduced to "123". Any other
            // non-empty id returns no searches, so ids meant for other record types never query
            // customers.
            if (!string.IsNullOrEmpty(id))
            {
                if (id.StartsWith("Customer:", StringComparison.Ordinal))
                {
                    id = id.Substring(id.IndexOf(':') + 1);
                }
                else
                {
                    return Array.Empty<SuiteTalk.CustomerSearch>();
                }
            }

            // The base search holds the criteria that every variant below inherits through
            // CloneSearch: id, email and address, where address is all places joined by spaces.
            var searches = new List<SuiteTalk.CustomerSearch>
            {
                 new SuiteTalk.CustomerSearch
                {
                    basic = new SuiteTalk.CustomerSearchBasic
                    {
                        internalIdNumber = SuiteTalkClient.StringEqualsLong(id),
                        email = SuiteTalkClient.Contains(search.EmailAddress),
                        address = SuiteTalkClient.Contains(string.Join(" ", search.Places ?? Enumerable.Empty<string>()))
                    },
                 }
            };

            string tel = search.TelephoneNumber?.SearchDigits;
            if (!string.IsNullOrEmpty(tel))
            {
                searches.AddRange(CustomFields.Select(cf =>
                {
                    SuiteTalk.CustomerSearch search = CloneSearch(searches[0]);
                    search.basic.customFieldList = new[] { new SuiteTalk.SearchStringCustomField { internalId = cf.Properties.Id, @operator = SuiteTalk.SearchStringFieldOperator.contains, operatorSpecified = true, searchValue = tel } };
                    return search;
                }).ToArray());

                searches[0].basic.phone = SuiteTalkClient.Contains(tel);
            }

            // Other terms are joined into one string. The code checks for a null result and skips
            // this step when it gets one.
            SuiteTalk.SearchStringField other = SuiteTalkClient.Contains(string.Join(" ", search.Others ?? Enumerable.Empty<string>()));
            if(other is not null)
            {
                // Every existing search is cloned to match the terms in the url, and only
                // afterwards are the originals given the comments criterion. The clones therefore
                // test url alone, and the number of searches doubles. With a phone and two custom
                // fields, 3 searches become 6.
                SuiteTalk.CustomerSearch[] urls = searches.Select(s =>
                {
                    SuiteTalk.CustomerSearch search = CloneSearch(s);
                    search.basic.url = other;
                    return search;
                }).ToArray();

                foreach (var s in searches)
                {
                    s.basic.comments = other;
                }
                searches.AddRange(urls);
            }

            // With names "Ann" and "Lee", the first-name criterion uses "Ann", the last-name
            // criterion uses "Lee" and the company criterion uses "Ann Lee". With a single name,
            // the first-name and last-name criteria use the same value.
            var firstname = SuiteTalkClient.Contains(search.Names?.FirstOrDefault());
            var lastname = SuiteTalkClient.Contains(search.Names?.LastOrDefault());
            var company = SuiteTalkClient.Contains(string.Join(" ", search.Names?.Where(n => !string.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>()));
            // Both clone sets are taken from the original searches before companyName is set on
            // them. Each search thus becomes three variants, matching company, first name or last
            // name, so 6 searches become 18.
            if (firstname != null)
            {
                var firsts = searches.Select(s =>
                {
                    var search = CloneSearch(s);
                    search.basic.firstName = firstname;
                    return search;
                }).ToArray();
                var lasts = searches.Select(s =>
                {
                    var search = CloneSearch(s);
                    search.basic.lastName = lastname;
                    return search;
                }).ToArray();
                foreach (SuiteTalk.CustomerSearch s in searches)
                {
                    s.basic.companyName = company;
                }
                searches.AddRange(firsts);
                searches.AddRange(lasts);
            }

            return searches.ToArray();
        }


        /// <summary>
        /// Collects every value from the five standard phone columns plus the custom phone numbers,
        /// dropping null and empty entries. The result is a deferred query that is evaluated only
        /// when the caller enumerates it.
        /// </summary>
        internal override IEnumerable<string> GetPhoneNumbers(SuiteTalk.SearchRow record)
        {
            if (record is not SuiteTalk.CustomerSearchRow customer)
            {
                return Array.Empty<string>();
            }

            var result = new SuiteTalk.SearchColumnStringField[][]
            {
                customer.basic?.addressPhone,
                customer.basic?.altPhone,
                customer.basic?.homePhone,
                customer.basic?.mobilePhone,
                customer.basic?.phone,
            }
            .SelectMany(searchCol => searchCol?.Select(c => c?.searchValue) ?? Enumerable.Empty<string>())
            .Concat(GetCustomPhoneNumbers(customer.basic?.customFieldList))
            .Where(t => !string.IsNullOrEmpty(t));

            return result ?? Enumerable.Empty<string>();
        }

        internal override SuiteTalk.Record GetSuiteTalkRecord(NetSuiteRecord record, string subsidiaryId, string imageHash = null)
        {
            // Whether the customer is a person follows from the name parts. The concatenation
            // treats null parts as empty, so the customer counts as a person only when at least
            // one part has text.
            var (salutation, first, last) = GetNameParts(record.Fields);
            bool isPerson = !string.IsNullOrEmpty(salutation + first + last);
            // Home phone is sent only for a person, and the website only for a company. Setting
            // isPersonSpecified and typeSpecified makes the SuiteTalk serializer include those
            // values. Alt phone and stage are not set, in line with UnmodifiableFields.
            return new SuiteTalk.Customer
            {
                addressbookList = new SuiteTalk.CustomerAddressbookList
                {
                    addressbook = new[]
                    {
                       new SuiteTalk.CustomerAddressbook
                       {
                           // The address goes out as a single address book entry built from the
                           // record's fields.
                           addressbookAddress = GetAddress(record.Fields)
                       }
                    }
                },
                subsidiary = string.IsNullOrEmpty(subsidiaryId) ? null : new SuiteTalk.RecordRef { internalId = subsidiaryId },
                isPerson = isPerson,
                isPersonSpecified = true,
                companyName = FindFieldValue(record.Fields, AddressBookFieldDescriptor.CompanyName),
                comments = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Notes),
                customFieldList = CustomFields.Select(cf =>
                    new SuiteTalk.StringCustomFieldRef
                    {
                        internalId = cf.Properties.Id,
                        value = FindFieldValue(record.Fields, cf.Descriptor)
                    }).ToArray(),
                email = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Email),
                firstName = first,
                homePhone = isPerson ? FindFieldValue(record.Fields, HomePhone) : null,
                internalId = record.Id,
                image = imageHash is null ? null : new SuiteTalk.RecordRef
                {
                    type = SuiteTalk.RecordType.file,
                    typeSpecified = true,
                    internalId = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Picture),
                    externalId = imageHash,
                },
                lastName = last,
                mobilePhone = FindFieldValue(record.Fields, MobilePhone),
                phone = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Phone),
                salutation = salutation,
                title = FindFieldValue(record.Fields, AddressBookFieldDescriptor.JobTitle),
                url = isPerson ? null : FindFieldValue(record.Fields, AddressBookFieldDescriptor.Website),
            };
        }
    }
}
