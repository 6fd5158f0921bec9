/*
 * Converts NetSuite contacts between SuiteTalk search rows or records and the add-in's
 * address-book fields. Search parameters are expanded into several ContactSearchAdvanced requests.
 * All of them share the column set from GetContactColumns, so returned rows carry every value that
 * GetNetSuiteRecord, GetNames and GetPhoneNumbers read. GetSuiteTalkRecord works in the other
 * direction, building a Contact from a NetSuiteRecord. The inherited CustomFields collection feeds
 * result columns, extra phone criteria and written custom values alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.NetSuite
{
	/// <summary>
	/// Contact-specific implementation of NetSuiteEntity, supplying names, record type, columns,
	/// criteria and field mapping for the shared entity logic.
	/// </summary>
	internal class ContactEntity : NetSuiteEntity
	{
		// https://system.netsuite.com/app/help/helpcenter.nl?fid=section_4292068140.html
		internal static readonly AddressBookFieldDescriptor AltPhone = new AddressBookFieldDescriptor("contact.altPhone", FieldType.Phone, FieldWellKnownName.Custom, "Other phone");
		internal static readonly AddressBookFieldDescriptor HomePhone = new AddressBookFieldDescriptor("contact.homePhone", FieldType.Phone, FieldWellKnownName.Custom, "Home");
		internal static readonly AddressBookFieldDescriptor MobilePhone = new AddressBookFieldDescriptor("contact.mobilePhone", FieldType.Phone, FieldWellKnownName.Custom, "Mobile");
		/// <summary>
		/// Country and CompanyName are exposed through UnmodifiableFields; the company shown here
		/// is derived from a parent join rather than the contact itself.
		/// </summary>
		private readonly AddressBookFieldDescriptor[] _unmodifiableFields = new AddressBookFieldDescriptor[]
		{
			AddressBookFieldDescriptor.Country,
			AddressBookFieldDescriptor.CompanyName
		};

		internal override string PluralName => "Contacts";

		internal override string SingularName => "Contact";

		internal override SuiteTalk.RecordType SuiteTalkType => SuiteTalk.RecordType.contact;

		internal override AddressBookFieldDescriptor[] UnmodifiableFields => _unmodifiableFields;

		/// <summary>
		/// A row that is not a ContactSearchRow is replaced by an empty one, so every field comes
		/// out null rather than throwing.
		/// </summary>
		internal override NetSuiteRecord GetNetSuiteRecord(SuiteTalk.SearchRow record, bool includePicture)
		{
			var sr = record as SuiteTalk.ContactSearchRow ?? new SuiteTalk.ContactSearchRow();
			string company;
			// The parent joins are tried in a fixed order: customer, then partner, then vendor,
			// then job; the first non-null join decides. When isPerson is missing it counts as
			// false, so companyName is used. A person parent with salutation "Mr", no first name
			// and last name "Smith" yields "Mr Smith".
			if (sr.parentCustomerJoin != null)
			{
				company =
					(!(sr.parentCustomerJoin.isPerson?.FirstBool() ?? false) ? sr.parentCustomerJoin.companyName?.FirstString() :
						string.Join(" ", (new string[] { sr.parentCustomerJoin.salutation?.FirstString(), sr.parentCustomerJoin.firstName?.FirstString(), sr.parentCustomerJoin.lastName?.FirstString() }).Where(s => !string.IsNullOrEmpty(s))));
			}
			else if (sr.parentPartnerJoin != null)
			{
				company =
					(!(sr.parentPartnerJoin.isPerson?.FirstBool() ?? false) ? sr.parentPartnerJoin.companyName?.FirstString() :
						string.Join(" ", (new string[] { sr.parentPartnerJoin.salutation?.FirstString(), sr.parentPartnerJoin.firstName?.FirstString(), sr.parentPartnerJoin.lastName?.FirstString() }).Where(s => !string.IsNullOrEmpty(s))));
			}
			else if (sr.parentVendorJoin != null)
			{
				company =
					(!(sr.parentVendorJoin.isPerson?.FirstBool() ?? false) ? sr.parentVendorJoin.companyName?.FirstString() :
						string.Join(" ", (new string[] { sr.parentVendorJoin.salutation?.FirstString(), sr.parentVendorJoin.firstName?.FirstString(), sr.parentVendorJoin.lastName?.FirstString() }).Where(s => !string.IsNullOrEmpty(s))));
			}
			else
			{
				company = sr.parentJobJoin?.companyName?.FirstString();
			}
			{
				// Blank name parts are skipped, so the join never has doubled or edge spaces. If
				// all parts are blank, entityId "C-42" becomes "(C-42)". "(unnamed)" is used only
				// when basic exists but has no entityId. When basic is null, the name stays null.
				var name = string.Join(" ", (new string[] { sr.basic?.salutation?.FirstString(), sr.basic?.firstName?.FirstString(), sr.basic?.lastName?.FirstString() }).Where(s => !string.IsNullOrEmpty(s)));
				if (string.IsNullOrEmpty(name))
				{
					name = sr.basic?.entityId?.FirstString();
					if (!string.IsNullOrEmpty(name))
						name = $"({name})";
					else if (sr.basic != null)
						name = "(unnamed)";
				}
				var fields = new List<AddressBookField>
				{
					new AddressBookField(AddressBookFieldDescriptor.City, sr.basic?.city?.FirstString()),
					new AddressBookField(AddressBookFieldDescriptor.CompanyName, company),
					new AddressBookField(AddressBookFieldDescriptor.ContactName, name),
					new AddressBookField(AddressBookFieldDescriptor.Country, SuiteTalkClient.GetCountryFromCode(sr.basic?.countryCode?.FirstString())),
					new AddressBookField(AddressBookFieldDescriptor.Email, sr.basic?.email?.FirstString()),
					new AddressBookField(AddressBookFieldDescriptor.JobTitle, sr.basic?.title?.FirstString()),
					new AddressBookField(AddressBookFieldDescriptor.Notes, sr.basic?.comments?.FirstString()),
					new AddressBookField(AddressBookFieldDescriptor.Phone, sr.basic?.phone?.FirstString()),
					new AddressBookField(NetSuiteEntity.AddressPhone, sr.basic?.addressPhone?.FirstString()),
					new AddressBookField(AltPhone, sr.basic?.altPhone?.FirstString()),
					new AddressBookField(HomePhone, sr.basic?.homePhone?.FirstString()),
					new AddressBookField(MobilePhone, sr.basic?.mobilePhone?.FirstString()),
					new AddressBookField(AddressBookFieldDescriptor.PostalCode, sr.basic?.zipCode?.FirstString()),
					new AddressBookField(AddressBookFieldDescriptor.State, sr.basic?.state?.FirstString()),
					new AddressBookField(AddressBookFieldDescriptor.Street, sr.basic?.address1?.FirstString())
				};
				// Only the image's reference id is stored, and only when the caller asked for it.
				if (includePicture)
				{
					fields.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, sr.basic?.image?.FirstRefId()));
				}
				// Custom field values follow the standard fields, read from the same
				// customFieldList that GetContactColumns requested.
				fields.AddRange(GetCustomFields(sr.basic?.customFieldList));
				return new NetSuiteRecord(this, GetId(sr), fields);
			}
		}

		/// <summary>
		/// A null descriptor is rejected rather than dereferenced.
		/// </summary>
		internal override bool CustomFieldApplies(SuiteTalk.EntityCustomField ecf)
		{
			return ecf != null && ecf.appliesToContact;
		}

		/// <summary>
		/// Identifiers of record types that may be related to a contact.
		/// </summary>
		internal override string[] SupportedRelatedRecordTypeIds { get; } =
			new[] { "Message", "Case", "Note", "Customer", "Call", "Task", "Event" };

		/// <summary>
		/// Every criteria object produced by GetCriteria is paired with the same columns instance,
		/// so all searches return identically shaped rows.
		/// </summary>
		internal override SuiteTalk.SearchRecord[] GetSearches(SearchParameters search)
		{
			var columns = GetContactColumns(CustomFields);
			return GetCriteria(search).Select(c => new SuiteTalk.ContactSearchAdvanced { columns = columns, criteria = c }).ToArray();
		}
		/// <summary>
		/// Gets a copy of the basic criteria of a contact search.
		/// </summary>
		private static SuiteTalk.ContactSearch CloneSearch(SuiteTalk.ContactSearch search)
		{
			// Only the listed basic criteria are carried over; any other criteria on the source
			// are dropped. The criteria objects are shared by reference, not deep-copied.
			// search.basic must be non-null.
			return new SuiteTalk.ContactSearch
			{
				basic = new SuiteTalk.ContactSearchBasic
				{
					internalIdNumber = search.basic.internalIdNumber,
					phone = search.basic.phone,
					customFieldList = search.basic.customFieldList,
					email = search.basic.email,
					comments = search.basic.comments,
					address = search.basic.address,
					firstName = search.basic.firstName,
					lastName = search.basic.lastName,
				}
			};
		}

		/// <summary>
		/// Each standard column is requested once via the SuiteTalkClient single-field helpers. The
		/// parent joins ask only for what GetNetSuiteRecord needs to derive the company. Custom
		/// fields are all requested as string columns by internal id.
		/// </summary>
		private static SuiteTalk.ContactSearchRow GetContactColumns(IEnumerable<NetSuiteField> customFields)
		{
			return new SuiteTalk.ContactSearchRow
			{
				basic = new SuiteTalk.ContactSearchRowBasic
				{
					address1 = SuiteTalkClient.OneStringField,
					addressPhone = SuiteTalkClient.OneStringField,
					altPhone = SuiteTalkClient.OneStringField,
					city = SuiteTalkClient.OneStringField,
					comments = SuiteTalkClient.OneStringField,
					company = SuiteTalkClient.OneSelectField,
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
					zipCode = SuiteTalkClient.OneStringField,
					customFieldList = customFields.Select(cf => new SuiteTalk.SearchColumnStringCustomField { internalId = cf.Properties.Id }).ToArray()
				},
				parentCustomerJoin = new SuiteTalk.CustomerSearchRowBasic
				{
					isPerson = SuiteTalkClient.OneBoolField,
					companyName = SuiteTalkClient.OneStringField,
					salutation = SuiteTalkClient.OneStringField,
					firstName = SuiteTalkClient.OneStringField,
					lastName = SuiteTalkClient.OneStringField
				},
				parentPartnerJoin = new SuiteTalk.PartnerSearchRowBasic
				{
					isPerson = SuiteTalkClient.OneBoolField,
					companyName = SuiteTalkClient.OneStringField,
					salutation = SuiteTalkClient.OneStringField,
					firstName = SuiteTalkClient.OneStringField,
					lastName = SuiteTalkClient.OneStringField
				},
				parentVendorJoin = new SuiteTalk.VendorSearchRowBasic
				{
					isPerson = SuiteTalkClient.OneBoolField,
					companyName = SuiteTalkClient.OneStringField,
					salutation = SuiteTalkClient.OneStringField,
					firstName = SuiteTalkClient.OneStringField,
					lastName = SuiteTalkClient.OneStringField
				},
				parentJobJoin = new SuiteTalk.JobSearchRowBasic
				{
					companyName = SuiteTalkClient.OneStringField
				}
			};
		}

		/// <summary>
		/// A null search gives one search with no criteria. An Id not starting with "Contact:"
		/// gives an empty array, so nothing is searched. Otherwise the prefix is removed:
		/// "Contact:123" becomes "123", and "Contact:x.123" becomes "123" (the text after the first
		/// dot).
		/// </summary>
		private SuiteTalk.ContactSearch[] GetCriteria(SearchParameters search)
		{
			if (search == null)
			{
				return new[] { new SuiteTalk.ContactSearch() };
			}

			var internalId = search.Id;
			if (!string.IsNullOrEmpty(internalId))
			{
				if (internalId.StartsWith("Contact:", StringComparison.Ordinal))
				{
					var dot = internalId.IndexOf('.');
					if (-1 < dot)
					{
						internalId = internalId.Substring(dot + 1);
					}
					else
					{
						internalId = internalId.Substring(internalId.IndexOf(':') + 1);
					}
				}
				else
				{
					return new SuiteTalk.ContactSearch[0];
				}
			}

			// The first entry is the base search; email, free-text terms and places are all
			// matched with Contains. Multiple terms are joined with spaces into one value.
			var searches = new List<SuiteTalk.ContactSearch>
			{
				new SuiteTalk.ContactSearch
				{
					basic = new SuiteTalk.ContactSearchBasic
					{
						internalIdNumber = SuiteTalkClient.StringEqualsLong(internalId),
						email = SuiteTalkClient.Contains(search.EmailAddress),
						comments = SuiteTalkClient.Contains(string.Join(" ", search.Others ?? Enumerable.Empty<string>())),
						address = SuiteTalkClient.Contains(string.Join(" ", search.Places ?? Enumerable.Empty<string>()))
					}
				}
			};
			// For each custom field, one extra search is added that matches the phone digits in
			// that field. The clones are taken before the base search gets its phone criterion, so
			// they do not also require a standard phone match. Otherwise the criteria would be
			// combined and few rows would match.
			var tel = search.TelephoneNumber?.SearchDigits;
			if (!string.IsNullOrEmpty(tel))
			{
				searches.AddRange(CustomFields.Select(cf =>
				{
					// Cloning searches[0] keeps the email, comment, address and id criteria on
					// each per-field search.
					var search1 = CloneSearch(searches[0]);
					search1.basic.customFieldList = new SuiteTalk.SearchCustomField[]
					{
						new SuiteTalk.SearchStringCustomField
						{
							internalId = cf.Properties.Id,
							@operator = SuiteTalk.SearchStringFieldOperator.contains,
							operatorSpecified = true,
							searchValue = tel
						}
					};
					return search1;
				}).ToArray());
				searches[0].basic.phone = SuiteTalkClient.Contains(tel);
			}
			// First and last criteria come from the first and last entries of Names. A single name
			// therefore fills both with the same value.
			var firstname = SuiteTalkClient.Contains(search.Names?.FirstOrDefault());
			var lastname = SuiteTalkClient.Contains(search.Names?.LastOrDefault());
			// When a first-name criterion exists, the number of searches doubles. Every existing
			// search gets the last-name criterion. A copy of each gets the first-name criterion
			// instead. The copies are materialised by ToArray before the loop runs, so they carry
			// no last-name criterion. Example: a phone search with two custom fields gives 3
			// searches, which become 6.
			if (firstname != null)
			{
				var searches2 = searches.Select(s =>
				{
					var search2 = CloneSearch(s);
					search2.basic.firstName = firstname;
					return search2;
				}).ToArray();
				foreach (var search1 in searches)
				{
					search1.basic.lastName = lastname;
				}
				searches.AddRange(searches2);
			}
			return searches.ToArray();
		}

		/// <summary>
		/// Up to two candidate names are returned: "first last" and entityId, each trimmed. Blank
		/// ones are dropped. A non-contact row gives an empty sequence.
		/// </summary>
		internal override IEnumerable<string> GetNames(SuiteTalk.SearchRow row)
		{
			if (!(row is SuiteTalk.ContactSearchRow csr))
			{
				return Enumerable.Empty<string>();
			}
			return new string[]
			{
				(csr.basic?.firstName?.FirstString() + " " + csr.basic?.lastName?.FirstString()).Trim(),
				csr.basic?.entityId?.FirstString()?.Trim()
			}.Where(n => !string.IsNullOrWhiteSpace(n));
		}

		/// <summary>
		/// Each search value of the five standard phone columns is collected, then custom-field
		/// phone numbers are added. Null columns, null entries and empty strings are skipped. A
		/// non-contact row gives an empty sequence.
		/// </summary>
		internal override IEnumerable<string> GetPhoneNumbers(SuiteTalk.SearchRow record)
		{
			if (!(record is SuiteTalk.ContactSearchRow cr))
			{
				return Enumerable.Empty<string>();
			}
			return new[]
				{
					cr.basic?.addressPhone,
					cr.basic?.altPhone,
					cr.basic?.homePhone,
					cr.basic?.mobilePhone,
					cr.basic?.phone
				}
				.Where(sc => sc != null)
				.SelectMany(sc => sc?.Select(c => c?.searchValue))
				?.Concat(GetCustomPhoneNumbers(cr.basic?.customFieldList))
				?.Where(t => !string.IsNullOrEmpty(t)) ?? Enumerable.Empty<string>();
		}

		/// <summary>
		/// Salutation, first and last name come from GetNameParts on the record's fields. The
		/// subsidiary is set only when an id is given. The address goes into a single addressbook
		/// entry.
		/// </summary>
		internal override SuiteTalk.Record GetSuiteTalkRecord(NetSuiteRecord record, string subsidiaryId, string imageHash = null)
		{
			var (salutation, firstName, lastName) = GetNameParts(record.Fields);
			// Every entry in CustomFields is written, using whatever value FindFieldValue finds
			// for its descriptor. The AltPhone field, which is read from altPhone, is written back
			// to officePhone. An image reference is sent only when imageHash is supplied. It then
			// takes the file id from the Picture field and uses the hash as externalId.
			return new SuiteTalk.Contact
			{
				subsidiary = !string.IsNullOrEmpty(subsidiaryId) ? new SuiteTalk.RecordRef { internalId = subsidiaryId } : null,
				addressbookList = new SuiteTalk.ContactAddressbookList
				{
					addressbook = new[] { new SuiteTalk.ContactAddressbook { addressbookAddress = NetSuiteEntity.GetAddress(record.Fields) } }
				},
				comments = NetSuiteEntity.FindFieldValue(record.Fields, AddressBookFieldDescriptor.Notes),
				customFieldList = CustomFields.Select(cf => new SuiteTalk.StringCustomFieldRef { internalId = cf.Properties.Id, value = NetSuiteEntity.FindFieldValue(record.Fields, cf.Descriptor) }).ToArray(),
				email = NetSuiteEntity.FindFieldValue(record.Fields, AddressBookFieldDescriptor.Email),
				firstName = firstName,
				homePhone = NetSuiteEntity.FindFieldValue(record.Fields, HomePhone),
				internalId = record.Id,
				image = imageHash != null ? new SuiteTalk.RecordRef
				{
					type = SuiteTalk.RecordType.file,
					typeSpecified = true,
					internalId = NetSuiteEntity.FindFieldValue(record.Fields, AddressBookFieldDescriptor.Picture),
					externalId = imageHash
				} : null,
				lastName = lastName,
				mobilePhone = NetSuiteEntity.FindFieldValue(record.Fields, MobilePhone),
				officePhone = NetSuiteEntity.FindFieldValue(record.Fields, AltPhone),
				phone = NetSuiteEntity.FindFieldValue(record.Fields, AddressBookFieldDescriptor.Phone),
				salutation = salutation,
				title = NetSuiteEntity.FindFieldValue(record.Fields, AddressBookFieldDescriptor.JobTitle)
			};
		}
	}
}
