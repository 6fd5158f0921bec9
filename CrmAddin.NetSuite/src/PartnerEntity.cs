/*
 * Converts NetSuite partner records between SuiteTalk search rows and the add-in's address-book
 * field lists, in both directions. GetSearches pairs one shared column set from GetColumns with
 * each PartnerSearch built by GetCriteria, giving one advanced search per criteria object.
 * GetCriteria expands a single SearchParameters into several searches by cloning, where each clone
 * differs from its source in one criterion. GetNetSuiteRecord reads the returned rows into fields,
 * and GetSuiteTalkRecord builds a Partner record from fields for writing. The same static phone
 * descriptors and the base class's CustomFields are used on both paths.
 */
using CrmAddin.NetSuite.SuiteTalk;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.NetSuite
{
    internal class PartnerEntity : NetSuiteEntity
    {
        internal override RecordType SuiteTalkType { get { return RecordType.partner; } }

        internal override string PluralName { get { return "Partners"; } }

        internal override string SingularName { get { return "Partner"; } }

        /// <summary>
        /// Record types that can be related to a partner, given as plain type ids.
        /// </summary>
        internal override string[] SupportedRelatedRecordTypeIds { get; } =
        {
            "Message", "Note", "Opportunity", "Contact", "Customer", "Call", "Task", "Event"
        };

        /// <summary>
        /// These descriptors are static so that reading (GetNetSuiteRecord) and writing
        /// (GetSuiteTalkRecord, for HomePhone) use the same instances.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor AltPhone = new AddressBookFieldDescriptor("partner.altPhone", FieldType.Phone, FieldWellKnownName.Custom, "Other phone", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor HomePhone = new AddressBookFieldDescriptor("partner.homePhone", FieldType.Phone, FieldWellKnownName.Custom, "Home", int.MaxValue);
        internal static readonly AddressBookFieldDescriptor MobilePhone = new AddressBookFieldDescriptor("partner.mobilePhone", FieldType.Phone, FieldWellKnownName.Custom, "Mobile", int.MaxValue);
        /// <summary>
        /// GetSuiteTalkRecord writes neither a mobile phone nor a URL, which matches these two
        /// fields being listed as unmodifiable.
        /// </summary>
        private readonly AddressBookFieldDescriptor[] _unmodifiableFields = new AddressBookFieldDescriptor[] { MobilePhone, AddressBookFieldDescriptor.Website };

        internal override AddressBookFieldDescriptor[] UnmodifiableFields { get { return _unmodifiableFields; } }

        internal override bool CustomFieldApplies(EntityCustomField ecf)
        {
            // A null custom field never applies.
            return ecf != null && ecf.appliesToPartner;
        }

        internal override NetSuiteRecord GetNetSuiteRecord(SearchRow record, bool includePicture)
        {
            // A null row or a row of another type becomes an empty row, so every field below comes
            // out null instead of throwing.
            var partner = record as PartnerSearchRow ?? new PartnerSearchRow();
            // Empty parts are dropped before joining, so salutation "Dr", first name "Ann" and no
            // last name give "Dr Ann".
            var salutation = string.Join(" ", new[] { partner.basic?.salutation?.FirstString(), partner.basic?.firstName?.FirstString(), partner.basic?.lastName?.FirstString() }.Where(s => !string.IsNullOrEmpty(s)));
            var fields = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.City, partner.basic?.city?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, partner.basic?.companyName?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.ContactName, salutation),
                new AddressBookField(AddressBookFieldDescriptor.ContactType, partner.basic?.category.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.Country, SuiteTalkClient.GetCountryFromCode(partner.basic?.countryCode?.FirstString())),
                new AddressBookField(AddressBookFieldDescriptor.Email, partner.basic?.email?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.JobTitle, partner.basic?.title?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.Notes, partner.basic?.comments?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.Phone, partner.basic?.phone?.FirstString()),
                new AddressBookField(AddressPhone, partner.basic?.addressPhone?.FirstString()),
                new AddressBookField(AltPhone, partner.basic?.altPhone?.FirstString()),
                new AddressBookField(HomePhone, partner.basic?.homePhone?.FirstString()),
                new AddressBookField(MobilePhone, partner.basic?.mobilePhone?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, partner.basic?.zipCode?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.State, partner.basic?.state?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.Street, partner.basic?.address1?.FirstString()),
                new AddressBookField(AddressBookFieldDescriptor.Website, partner.basic?.url?.FirstString())
            };
            // The picture value is the reference id of the image, not image data.
            if (includePicture)
            {
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, partner.basic?.image?.FirstRefId()));
            }
            // Each custom field's value is found by matching its internalId against the row's
            // custom columns; only string custom columns give a value, and anything else or a
            // missing column gives null.
            fields.AddRange(CustomFields.Select(cf => new AddressBookField(cf.Descriptor,
                (partner.basic?.customFieldList?.FirstOrDefault(sc =>
                    sc.internalId == cf.Properties.Id) as SearchColumnStringCustomField)?.searchValue)));
            return new NetSuiteRecord(this, GetId(partner), fields);
        }

        internal override IEnumerable<string> GetNames(SearchRow row)
        {
            // Rows of any other type yield no names.
            if (!(row is PartnerSearchRow partner)) return Enumerable.Empty<string>();
            // First and last name are joined and trimmed, so a missing last name gives "Ann", and
            // two missing parts give an empty string that the filter below removes.
            var names = new[]
            {
                (partner.basic?.firstName?.FirstString() + " " + partner.basic?.lastName?.FirstString()).Trim(),
                partner.basic?.companyName?.FirstString()?.Trim()
            };
            return names.Where(n => !string.IsNullOrWhiteSpace(n));
        }

        internal override SearchRecord[] GetSearches(SearchParameters search)
        {
            // Every search returns the same columns; only the criteria differ.
            var columns = GetColumns(CustomFields);
            var criteria = GetCriteria(search);
            // When GetCriteria returns no criteria (an id for another type), this returns an empty
            // array and no search is built.
            var searches = criteria.Select(c => new PartnerSearchAdvanced {columns = columns, criteria = c}).ToArray();
            return searches;
        }

        /// <summary>
        /// Copies only the listed basic criteria into a new PartnerSearchBasic, so any other
        /// criterion is dropped. The criterion objects themselves are shared by reference. Giving
        /// each clone its own basic lets GetCriteria assign one field on the clone without changing
        /// the source search.
        /// </summary>
        private static PartnerSearch CloneSearch(PartnerSearch search)
        {
            var clone = new PartnerSearch
            {
                basic = new PartnerSearchBasic
                {
                    internalIdNumber = search.basic.internalIdNumber,
                    phone = search.basic.phone,
                    email = search.basic.email,
                    comments = search.basic.comments,
                    address = search.basic.address,
                    firstName = search.basic.firstName,
                    lastName = search.basic.lastName,
                    entityId = search.basic.entityId,
                    URL = search.basic.URL,
                    customFieldList = search.basic.customFieldList
                }
            };
            return clone;
        }

        /// <summary>
        /// Assigning a column object marks that column to be returned; custom columns are requested
        /// by internalId as string custom fields, which GetNetSuiteRecord then reads back.
        /// </summary>
        private static PartnerSearchRow GetColumns(IEnumerable<NetSuiteField> customFields)
        {
            var columns = new PartnerSearchRow
            {
                basic = new PartnerSearchRowBasic
                {
                    address1 = SuiteTalkClient.OneStringField,
                    addressPhone = SuiteTalkClient.OneStringField,
                    altPhone = SuiteTalkClient.OneStringField,
                    category = SuiteTalkClient.OneStringField,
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
                    customFieldList = customFields.Select(cf => new SearchColumnStringCustomField { internalId = cf.Properties.Id }).ToArray()
                }
            };
            return columns;
        }

        private PartnerSearch[] GetCriteria(SearchParameters search)
        {
            // With no parameters there is a single search that has no criteria.
            if (search == null) return new[] { new PartnerSearch() };
            string id = search.Id;
            // Ids carry a type prefix. "Partner:123" becomes "123", while an id for any other type
            // means no partner can match, so no searches are built.
            if (!string.IsNullOrEmpty(id))
            {
                if (id.StartsWith("Partner:", StringComparison.Ordinal))
                {
                    id = id.Substring(id.IndexOf(':') + 1);
                }
                else
                {
                    return new PartnerSearch[0];
                }
            }
            // The base search combines the id, the email address and the places joined with
            // spaces.
            var searches = new List<PartnerSearch>
            {
                new PartnerSearch
                {
                    basic = new PartnerSearchBasic
                    {
                        internalIdNumber = SuiteTalkClient.StringEqualsLong(id),
                        email = SuiteTalkClient.Contains(search.EmailAddress),
                        address = SuiteTalkClient.Contains(string.Join(" ", search.Places ?? Enumerable.Empty<string>()))
                    }
                }
            };
            // For a phone number, one clone of the base search is added per custom field, each
            // matching the digits in that field only. The phone criterion goes on the base search
            // after cloning, so the clones do not also require the standard phone field to match.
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
                            internalId = cf.Properties.Id,
                            @operator = SearchStringFieldOperator.contains,
                            operatorSpecified = true,
                            searchValue = tel
                        }
                    };
                    return clone;
                }).ToArray());
                searches[0].basic.phone = SuiteTalkClient.Contains(tel);
            }
            // With Names ["Ann", "Lee"], first name matches "Ann", last name matches "Lee" and the
            // joined name matches "Ann Lee"; a single name "Ann" is used for both first and last
            // name.
            var firstname = SuiteTalkClient.Contains(search.Names?.FirstOrDefault());
            var lastname = SuiteTalkClient.Contains(search.Names?.LastOrDefault());
            var name = SuiteTalkClient.Contains(string.Join(" ", search.Names ?? Enumerable.Empty<string>()));
            // The first-name and last-name clones are taken before entityId is set on the
            // originals, so they do not carry the full-name criterion. The list triples in size,
            // for example 3 searches become 9.
            if (name != null)
            {
                var fns = searches.Select(s =>
                {
                    var clone = CloneSearch(s);
                    clone.basic.firstName = firstname;
                    return clone;
                }).ToArray();
                var lns = searches.Select(s =>
                {
                    var clone = CloneSearch(s);
                    clone.basic.lastName = lastname;

                    return clone;
                }).ToArray();
                foreach (var s in searches)
                {
                    s.basic.entityId = name;
                }
                searches.AddRange(fns);
                searches.AddRange(lns);
            }
            // Other terms are tried against comments on the clones and against the URL on the
            // originals, which doubles the list.
            var other = SuiteTalkClient.Contains(string.Join(" ", search.Others ?? Enumerable.Empty<string>()));
            if (other != null)
            {
                var ns = searches.Select(s =>
                {
                    var clone = CloneSearch(s);
                    clone.basic.comments = other;
                    return clone;
                }).ToArray();
                foreach (var s in searches)
                {
                    s.basic.URL = other;
                }
                searches.AddRange(ns);
            }
            // For example, with two custom fields, a phone number, names and other terms, there
            // are (1 + 2) × 3 × 2 = 18 searches.
            return searches.ToArray();
        }

        internal override IEnumerable<string> GetPhoneNumbers(SearchRow record)
        {
            if (!(record is PartnerSearchRow partner)) return Enumerable.Empty<string>();
            // Reads every value from each standard phone column that is present, adds the phone
            // values that the base class finds in the custom columns, and drops empty entries.
            return new[] { partner.basic?.addressPhone, partner.basic?.altPhone, partner.basic?.homePhone, partner.basic?.mobilePhone, partner.basic?.phone }
                .Where(sc => sc != null)
                .SelectMany(sc => sc?.Select(f => f?.searchValue))
                ?.Concat(GetCustomPhoneNumbers(partner.basic?.customFieldList))
                ?.Where(t => !string.IsNullOrEmpty(t))
                ?? Enumerable.Empty<string>();
        }

        /// <summary>
        /// The record counts as a person when any name part is non-empty, and only then is the home
        /// phone written. A subsidiary reference is set only when an id is given.
        /// </summary>
        internal override Record GetSuiteTalkRecord(NetSuiteRecord record, string subsidiaryId, string imageHash = null)
        {
            (string salutation, string firstname, string lastname) = GetNameParts(record.Fields);
            var isPerson = !string.IsNullOrEmpty(salutation + firstname + lastname);
            var partner = new Partner
            {
                addressbookList = new PartnerAddressbookList
                {
                    addressbook = new[]
                    {
                        new PartnerAddressbook
                        {
                            // The whole address comes from one address-book entry that GetAddress
                            // builds from the fields.
                            addressbookAddress = GetAddress(record.Fields)
                        }
                    }
                },
                subsidiary = string.IsNullOrEmpty(subsidiaryId) ? null : new RecordRef {internalId = subsidiaryId},
                isPerson = isPerson,
                comments = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Notes),
                companyName = FindFieldValue(record.Fields, AddressBookFieldDescriptor.CompanyName),
                customFieldList = CustomFields.Select(cf => new StringCustomFieldRef
                {
                    internalId = cf.Properties.Id,
                    value = FindFieldValue(record.Fields, cf.Descriptor)
                }).ToArray(),
                email = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Email),
                firstName = firstname,
                homePhone = isPerson ? FindFieldValue(record.Fields, HomePhone) : null,
                internalId = record.Id,
                image = imageHash == null ? null : new RecordRef
                {
                    type = RecordType.file,
                    typeSpecified = true,
                    internalId = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Picture),
                    externalId = imageHash
                },
                lastName = lastname,
                phone = FindFieldValue(record.Fields, AddressBookFieldDescriptor.Phone),
                salutation = salutation,
                title = FindFieldValue(record.Fields, AddressBookFieldDescriptor.JobTitle)
            };
            // The image reference is set only when an image hash is passed. It uses the Picture
            // field value as its internal id and the hash as its external id, with the type set to
            // file.
            return partner;
        }
    }
}
