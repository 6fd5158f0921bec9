/*
 * Wraps one related-data record type in the context of the address-book record type that owns it.
 * The static factory copies the related type's id, name and relation kind and keeps a reference to
 * the owning record type, from which the add-in is reached. A composite unique id built from both
 * sides is fixed at construction, and the owner links are kept out of JSON.
 */
using Newtonsoft.Json;
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class CrmRelatedDataRecordTypeModel
    {
        public string UniqueId { get; }
        public RelatedDataKind Kind { get; }
        public string Name { get; }
        public string Id { get; }

        [JsonIgnore]
        public CrmAddressBookRecordTypeModel RecordType { get; }
        [JsonIgnore]
        public CrmAddinModel Addin => RecordType.Addin;

        public static CrmRelatedDataRecordTypeModel FromRecordTypeAndRelatedDataRecordType(CrmAddressBookRecordTypeModel recordType, RelatedDataRecordType relatedDataRecordType)
        {
            return new CrmRelatedDataRecordTypeModel(recordType, relatedDataRecordType);
        }

        private CrmRelatedDataRecordTypeModel(CrmAddressBookRecordTypeModel recordType, RelatedDataRecordType relatedDataRecordType)
        {
            RecordType = recordType;

            Id = relatedDataRecordType.Id;
            Name = relatedDataRecordType.Name;
            Kind = relatedDataRecordType.RelationKind;

            // Nesting the owner's UniqueId means the same related type under two different record
            // types gets two distinct UniqueIds.
            UniqueId = UniqueIdObj.Create()
                .Add("RelatedRecordTypeId", relatedDataRecordType.Id)
                .AddSerializedUniqueObject(recordType.UniqueId)
                .Serialize();
        }
    }
}
