/*
 * Wraps a related data record found for an address book record, linking it to that original record
 * and to the addin that supplied it. Its related record type is derived from the original record's
 * type, and its UniqueId combines that type's key with the related record's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class CrmAddressBookRelatedDataRecordModel
    {
       
        public CrmAddressBookRelatedDataRecordModel(CrmAddressBookRecordModel originalRecord, CrmAddinModel rrecordAddin, RelatedDataRecord rrecord)
        {
            Id = rrecord.Id;
            Addin = rrecordAddin;
            // A timestamp left at DateTime.MinValue is replaced by the current UTC date at
            // midnight.
            DateTimeUtc = rrecord.DateTimeUtc == DateTime.MinValue ? DateTime.UtcNow.Date : rrecord.DateTimeUtc;
            Description = rrecord.Description;
            Icon = rrecord.Icon;
            Title = rrecord.Title;
            // Holds the same dictionary instance as the related record rather than a copy.
            Fields = rrecord.Fields;
            OriginalRecord = originalRecord;
            // Assigned before UniqueId, which reads RelatedRecordType.UniqueId.
            RelatedRecordType = CrmRelatedDataRecordTypeModel.FromRecordTypeAndRelatedDataRecordType(originalRecord.RecordType, rrecord.Type);
            UniqueId = UniqueIdObj.Create().AddSerializedUniqueObject(RelatedRecordType.UniqueId).Add("RelatedRecordId", rrecord.Id).Serialize();
            // When the record's addin does not implement IActionFeature, the null-conditional
            // makes the whole chain yield null, so Actions is null rather than empty.
            Actions = (rrecord.CrmAddin as IActionFeature)?.GetActions(rrecord).ToEnumerableWithNullCheck().Select(s => CrmAddinActionModel.FromRelatedAddinAction(this, s)).ToArray();
        }

        public CrmAddinModel Addin { get; }

        public CrmAddinActionModel[] Actions { get; }
        public string UniqueId { get; }

        public string Id { get; }

        public CrmRelatedDataRecordTypeModel RelatedRecordType { get;  }

        public CrmAddressBookRecordModel OriginalRecord { get; }

        public IReadOnlyDictionary<string, object> Fields { get; }

        public string Title { get; }

        public ImageSet Icon { get; }

        public string Description { get; }

        public DateTime DateTimeUtc { get; }
    }
}
