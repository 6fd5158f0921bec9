using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Domain.Models
{
    // What the CRM add-ins know about one number or e-mail address: the matching records of every add-in, and their actions.
    [Serializable]
    public class CrmContactInfoModel
    {
        public enum CrmNameType
        {
            None,
            Single,
            Family,
            Multiple
        }

        [JsonConstructor]
        private CrmContactInfoModel()
        {
        }

        public CrmContactInfoModel(CrmAddinSearchResultModel[] results, PhoneNumberModel number = null, string email = null,
            CrmAddressBookRecordTypeModel[] canAddRecordTypes = null, CrmAddinActionModel[] otherActions = null)
        {
            OriginalResults = results ?? new CrmAddinSearchResultModel[0];
            CreatedFromNumber = number;
            CreatedFromEmail = email;
            CanAddRecordTypes = canAddRecordTypes ?? new CrmAddressBookRecordTypeModel[0];
            OtherActions = otherActions ?? new CrmAddinActionModel[0];

            var records = Records;
            AllNames = records.Select(s => s.DisplayText).WhereIsNotNullOrEmpty().Distinct().ToArray();
            AllDepartments = records.Select(s => s[FieldWellKnownName.Department]?.ToString()).WhereIsNotNullOrEmpty().Distinct().ToArray();
            Name = AllNames.FirstOrDefault();
            Department = AllDepartments.FirstOrDefault();
            var lastNames = records.Select(s => s.LastName).WhereIsNotNullOrEmpty().Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            NameType = AllNames.Length == 0 ? CrmNameType.None
                : AllNames.Length == 1 ? CrmNameType.Single
                : lastNames.Length == 1 && records.All(a => !a.LastName.IsNullOrEmpty()) ? CrmNameType.Family
                : CrmNameType.Multiple;
            if (NameType == CrmNameType.Family) Name = lastNames[0];
            Notes = records.Select(s => s.Notes).WhereIsNotNullOrEmpty().ToArray();
            Photos = records.Select(s => s.Picture).Where(w => w != null).ToArray();
            ContactTypes = records.Select(s => s.ContactType).WhereIsNotNullOrEmpty().Distinct().ToArray();
            RecordTypes = records.Select(s => s.RecordType).Where(w => w != null).GroupBy(g => g.UniqueId).Select(s => s.First()).ToArray();
            AddinActionsLong = records.SelectMany(s => s.Actions ?? new CrmAddinActionModel[0]).ToArray();
            // One record of an add-in offers its own actions; several offer one action that lets the user pick.
            AddinActionsShort = OriginalResults.Where(w => w.Records != null && w.Records.Length > 0).SelectMany(r => r.Records.Length == 1
                    ? r.Records[0].Actions ?? new CrmAddinActionModel[0]
                    : new[] { CrmAddinActionModel.CreateMultipleAction(r.Addin, number?.ToPhoneNumber(), email, r.Addin.ImageSet) })
                .ToArray();
        }

        public static CrmContactInfoModel FromRecord(CrmAddressBookRecordModel record)
        {
            return new CrmContactInfoModel(new[] { new CrmAddinSearchResultModel(record.Addin, new[] { record }) }, null, record.Email);
        }

        // One info per add-in, keyed by add-in id.
        public Dictionary<string, CrmContactInfoModel> Decompose()
        {
            return OriginalResults.GroupBy(g => g.AddinId).ToDictionary(d => d.Key, d => new CrmContactInfoModel(d.ToArray(), CreatedFromNumber, CreatedFromEmail,
                CanAddRecordTypes.Where(w => w.AddinId == d.Key).ToArray(), OtherActions.Where(w => w.Addin?.AddinId == d.Key).ToArray()));
        }

        [JsonIgnore]
        public CrmAddressBookRecordModel[] Records => OriginalResults.Where(w => w.Records != null).SelectMany(s => s.Records).ToArray();

        public bool IsEmpty => Records.Length == 0;
        public CrmNameType NameType { get; private set; }
        public string Name { get; private set; }
        public string[] AllNames { get; private set; }
        public string Department { get; private set; }
        public string[] AllDepartments { get; private set; }
        public string[] Notes { get; private set; }
        [JsonIgnore]
        public RawImage[] Photos { get; private set; }
        public string[] ContactTypes { get; private set; }
        public CrmAddressBookRecordTypeModel[] RecordTypes { get; private set; }
        public CrmAddinActionModel[] AddinActionsShort { get; private set; }
        public CrmAddinActionModel[] AddinActionsLong { get; private set; }
        public CrmAddinActionModel[] OtherActions { get; private set; }
        public CrmAddressBookRecordTypeModel[] CanAddRecordTypes { get; private set; }
        public CrmAddinSearchResultModel[] OriginalResults { get; private set; }
        public PhoneNumberModel CreatedFromNumber { get; private set; }
        public string CreatedFromEmail { get; private set; }

        public override string ToString() => $"{Name} ({Records.Length} records, {CreatedFromNumber?.Tel ?? CreatedFromEmail})";
    }
}
