/*
 * Turns each field of an address book record into a model holding a copy of its descriptor
 * metadata and its value. Each model is tagged with the owning addin and record id, which are left
 * out of JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.Misc;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class CrmAddressBookFieldModel
    {
        [JsonIgnore]
        public CrmAddinModel Addin { get; }

        [JsonIgnore]
        public string RecordId { get; }

        /// <summary>
        /// The projection is deferred: each enumeration builds fresh models, so callers take
        /// ToArray to keep a single set.
        /// </summary>
        public static IEnumerable<CrmAddressBookFieldModel> FromRecord(CrmAddinModel addinModel, AddressBookRecord record)
        {
            return record
                .Fields
                .Select(s => new CrmAddressBookFieldModel(addinModel, record.Id, s));
        }

        CrmAddressBookFieldModel(CrmAddinModel addin, string recordId, AddressBookField field)
        {
            Addin = addin;
            RecordId = recordId;

            DescriptorId = field.Descriptor.Id;
            WellKnownName = field.Descriptor.WellKnownName;
            Value = field.Value;
            Name = field.Descriptor.Name;
            Type = field.Descriptor.FieldType;
            Ordinal = field.Descriptor.Ordinal;
        }

        public string Name { get; }

        /// <summary>
        /// Value is the only member that can be changed after construction.
        /// </summary>
        public object Value { get; set; }

        public FieldWellKnownName WellKnownName { get;  }

        public string DescriptorId { get; }

        public FieldType Type { get; }

        public int Ordinal { get; }
    }
}
