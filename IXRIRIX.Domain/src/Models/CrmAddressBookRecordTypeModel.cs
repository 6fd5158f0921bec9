/*
 * Describes one record type of an addin: which name, company, notes and email fields it has,
 * whether records can be created or shown in edit mode, and its related data record types. Its
 * identity is the UniqueId built from record type id and addin id. Equality and hashing use only
 * that key.
 */
using System;
using System.Linq;

using Newtonsoft.Json;

using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.Misc;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class CrmAddressBookRecordTypeModel
    {
        /// <summary>
        /// The defaults assume contact name, company name, notes and email are present and split
        /// first and last names are not; the record model's constructor relies on them.
        /// </summary>
        public static CrmAddressBookRecordTypeModel FromRecordType(CrmAddinModel addinModel, AddressBookRecordType recordType, 
            bool hasContactName = true, bool hasCompanyName = true, bool hasNotes = true, bool hasEmail = true, bool hasFirstNameLastName = false)
        {
            return new CrmAddressBookRecordTypeModel(addinModel, recordType, hasContactName, hasCompanyName, hasNotes, hasEmail, hasFirstNameLastName);
        }

        CrmAddressBookRecordTypeModel(CrmAddinModel addinModel, AddressBookRecordType recordType, 
            bool hasContactName, bool hasCompanyName, bool hasNotes, bool hasEmail, bool hasFirstNameLastName)
        {
            Addin = addinModel;
            HasContactName = hasContactName;
            HasCompanyName = hasCompanyName;
            HasEmail = hasEmail;
            HasFirstNameLastName = hasFirstNameLastName;
            HasNotes = hasNotes;
            Name = recordType.Name;
            RecordTypeId = recordType.Id;
            IsResidential = recordType.IsResidential;
            UniqueId = UniqueIdObj.Create().Add("RecordTypeId", recordType.Id).Add("AddinId", addinModel.AddinId).Serialize();
            CanCreate = recordType.CanCreate;
            CanShowInEditMode = recordType.CanShowInEditMode;
            // Assigned last, so each related type model receives this object with UniqueId and
            // every other value already set.
            RelatedRecordTypes = recordType.RelatedDataRecordTypes.ToEnumerableWithNullCheck().Select(s => CrmRelatedDataRecordTypeModel.FromRecordTypeAndRelatedDataRecordType(this, s)).ToArray();
        }

        [JsonApiIgnore]
        public CrmRelatedDataRecordTypeModel[] RelatedRecordTypes { get;  }

        /// <summary>
        /// Two models from the same addin and record type id compare equal even when their Has and
        /// Can flags differ.
        /// </summary>
        protected bool Equals(CrmAddressBookRecordTypeModel other)
        {
            return UniqueId == other.UniqueId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CrmAddressBookRecordTypeModel) obj);
        }

        /// <summary>
        /// Returns 0 for a null UniqueId, consistent with Equals treating two null keys as equal.
        /// </summary>
        public override int GetHashCode()
        {
            return (UniqueId != null ? UniqueId.GetHashCode() : 0);
        }

        public bool HasEmail { get; }

        public bool HasFirstNameLastName { get; }

        public string AddinId => Addin.AddinId;

        [JsonIgnore]
        public CrmAddinModel Addin { get;  }

        public bool HasContactName { get; }

        public bool HasCompanyName { get; }

        public bool HasNotes { get; }

        public bool CanShowInEditMode { get; }

        public bool CanCreate { get; }

        public string UniqueId { get; }

        public string RecordTypeId { get; }

        public string Name { get; }

        public bool IsResidential { get; }
    }
}
