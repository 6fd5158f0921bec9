/*
 * Wraps one address book record from an addin with its record type, fields and actions. Its
 * UniqueId is built from the record id, the addin id and the record type's own key. Name-like
 * properties are read from fields by well-known name, and DisplayText combines them for display
 * and for contacts made by CreateContact. ChangeActions returns a copy with new actions and leaves
 * the original untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;


using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.Misc;
using IXRIRIX.Common.Contacts;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class CrmAddressBookRecordModel
    {
        public static CrmAddressBookRecordModel FromRecord(CrmAddinModel addinModel, AddressBookRecord record)
        {
            return new CrmAddressBookRecordModel(addinModel, record);
        }

        [JsonConstructor]
        CrmAddressBookRecordModel() { }

        CrmAddressBookRecordModel(CrmAddinModel addinModel, AddressBookRecord record)
        {
            // RecordType and Addin are set before UniqueId, because building UniqueId reads both.
            RecordType = CrmAddressBookRecordTypeModel.FromRecordType(addinModel, record.Type); 
            Addin = addinModel;
            RecordId = record.Id;
            UniqueId = UniqueIdObj.Create().Add("RecordId", record.Id).Add("AddinId", Addin.AddinId).AddSerializedUniqueObject(RecordType.UniqueId).Serialize();
            Actions = record.GetActions().Select(s => CrmAddinActionModel.FromAddinAction(this, s)).ToArray();
            Fields = CrmAddressBookFieldModel.FromRecord(addinModel, record).ToArray();
        }

        /// <summary>
        /// The copy shares the record type, addin and Fields array by reference; only the Actions
        /// array is new, made by applying selector to the current actions.
        /// </summary>
        public CrmAddressBookRecordModel ChangeActions(Func<IEnumerable<CrmAddinActionModel>, IEnumerable<CrmAddinActionModel>> selector)
        {
            return new CrmAddressBookRecordModel()
            {
                RecordType = this.RecordType,
                Addin = this.Addin,
                RecordId = this.RecordId,
                UniqueId = this.UniqueId,
                Fields = this.Fields,
                Actions = selector(this.Actions).ToArray()
            };
        }

        /// <summary>
        /// Finds the addin's record type by this model's RecordTypeId; First throws
        /// InvalidOperationException when the addin has no record type with that id.
        /// </summary>
        public AddressBookRecord CreateEmpty(ICrmAddin addin)
        {
            var rt = addin.RecordTypes.First(f => f.Id == RecordType.RecordTypeId);
            return new AddressBookRecord(rt, RecordId);
        }

        /// <summary>
        /// Uses the first non-empty phone number; with none it returns false and cm stays null.
        /// </summary>
        public bool TryCreateContact(out ContactModel cm)
        {
            cm = null;
            var phoneNumber = PhoneNumbers.FirstOrDefault();

            if(phoneNumber == null)
                return false;

            cm = CreateContact(phoneNumber);
            return true;
        }

        /// <summary>
        /// The contact is named by ContactName and displayed with DisplayText; pn serves as its
        /// number and as Tel, and a null area becomes Area.UnknownArea.
        /// </summary>
        public ContactModel CreateContact(string pn = null, Area area = null)
        {
            Contact c = Contact.Create(
                   new ContactInfo(pn, ContactName) {
                       DisplayName = DisplayText,
                       Tel = pn,
                       ExternalInfo = new ContactInfo.ExternalContactInfo() { FormattingArea = area ?? Area.UnknownArea }
                   });

            return ContactModel.FromContact(c);
        }

        public string UniqueId { get; private set; }

        /// <summary>
        /// Serialized under the name "RecordType" in place of the RecordType object, which JSON
        /// ignores.
        /// </summary>
        [JsonProperty("RecordType")]
        public string RecordTypeName => RecordType.Name;

        [JsonIgnore]
        public CrmAddressBookRecordTypeModel RecordType { get; private set; }

        public string DisplayText
        {
            get
            {
                var first = CompanyName;
                var second = ContactName;

                // Falls back to first and last name only when ContactName is empty; with only
                // LastName "Lee" this gives " Lee" with a leading space.
                if (second.IsNullOrEmpty() && (FirstName.IsNullOrEmpty() == false || LastName.IsNullOrEmpty() == false))
                    second = $"{FirstName} {LastName}";

                if (string.IsNullOrEmpty(first))
                    return second;

                if (string.IsNullOrEmpty(second))
                    return first;

                // Example: CompanyName "Acme", no ContactName, FirstName "Ann", LastName "Lee"
                // gives "Ann Lee, Acme"; with no company, the person part is returned as it is,
                // even when null.
                return $"{second}, {first}";
            }
        }

        /// <summary>
        /// Returns the value of the first field with that well-known name, or null when none
        /// matches.
        /// </summary>
        public object this[FieldWellKnownName name] => Fields.Where(w => w.WellKnownName == name).Select(s => s.Value).FirstOrDefault();

        public CrmAddressBookFieldModel[] Fields { get; private set; }

        public CrmAddinActionModel[] Actions { get; private set; }

        [JsonIgnore]
        public CrmAddinModel Addin { get; private set; }

        [JsonIgnore]
        public string RecordId { get; private set; }
        [JsonIgnore]
        public string Email => this[FieldWellKnownName.Email]?.ToString();
        [JsonIgnore]
        public string LastName => this[FieldWellKnownName.LastName]?.ToString();
        [JsonIgnore]
        public string FirstName => this[FieldWellKnownName.FirstName]?.ToString();
        [JsonIgnore]
        public string CompanyName => this[FieldWellKnownName.CompanyName]?.ToString();
        [JsonIgnore]
        public string ContactName => this[FieldWellKnownName.ContactName]?.ToString();
        [JsonIgnore]
        public string Notes => this[FieldWellKnownName.Notes]?.ToString();
        [JsonIgnore]
        public string ContactType => this[FieldWellKnownName.ContactType]?.ToString();
        /// <summary>
        /// A direct cast: null passes through, but a value of any other type throws
        /// InvalidCastException.
        /// </summary>
        [JsonIgnore]
        public RawImage Picture => (RawImage)this[FieldWellKnownName.Picture];

        /// <summary>
        /// Values go through ToSafeString and empty results are dropped, so the sequence holds no
        /// blanks; it is evaluated again on each read.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> PhoneNumbers => Fields.Where(w => w.WellKnownName == FieldWellKnownName.Phone).Select(s => s.Value.ToSafeString()).WhereIsNotNullOrEmpty();
    }
}
