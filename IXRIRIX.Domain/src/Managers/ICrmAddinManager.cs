/*
 * Central contract for CRM add-ins: discovering, creating and unlocking add-ins, searching
 * contacts by number, email or query, reading and writing address-book records, running actions,
 * and resolving call parties to CRM contacts. Most operations are async, while lookups by id and
 * merged-call contact resolution are synchronous. Results also flow through events: InfoFetched
 * and CallInfoFetched carry FetchCrmInfoEventArgs, and plain events announce that loaded add-ins,
 * cache infos or available add-ins changed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface ICrmAddinManager
    {
        CrmAddinInfo GetCrmAddinInfo(string crmAddinTypeId);
        
        ICrmAddin FindInstanceById(string addinId);
        
        ICrmAddin CreateAddinInstance(CrmAddinModel model, string id = null);

        IEnumerable<CrmAddinInfo> OwnedAddins { get; }

        IEnumerable<CrmAddinInfo> AvailableAddinsToShow { get; }

        IEnumerable<CrmAddinInfo> PermanentAddins { get; }

        IEnumerable<CrmAddinInfo> AllAvailableAddins { get; }

        IEnumerable<CrmAddinModel> LoadedAddins { get; }

        Task<CrmAddinInfo[]> GetUnrecognizedAddins();

        IEnumerable<CrmAddressBookRecordTypeModel> RecordTypes { get; }

        IEnumerable<CrmRelatedDataRecordTypeModel> RelatedRecordTypes { get; }

        IEnumerable<CrmAddinCacheInfoModel> CacheInfos { get; }

        Task<CrmAddressBookRelatedDataRecordModel[]> FetchRelatedData(
            CrmAddressBookRecordModel record,
            bool force,
            ISet<string> ignoreRelatedDataTypes = null
        );

        Task<CrmAddressBookRecordModel> QuickCreateNewRecordAndSave(
            string recordTypeId,
            string contactName,
            string company,
            string phone,
            string phoneTypeId,
            string notes,
            string email,
            string firstName = null,
            string lastName = null
        );

        Task<CrmContactInfoModel> SearchByEmail(
            string email,
            int count
            );

        Task<CrmContactInfoModel> SearchByNumber(
            PhoneNumberModel number,
            int count,
            ICallSourceModel call = null,
            string dedupByAddinId = null
        );

        /// <summary>
        /// Search returns no value: results reach the caller only through endSearchCallback as
        /// CrmAddinSearchResultModel values, and the optional beginSearchCallback receives
        /// CrmAddinModel values, so callers must gather results inside their callbacks rather than
        /// awaiting a result.
        /// </summary>
        Task Search(
            SearchParametersModel query,
            string addinId,
            Action<CrmAddinSearchResultModel> endSearchCallback,
            Action<CrmAddinModel> beginSearchCallback = null
        );

        /// <summary>
        /// Synchronous and out-based: caller, called and the participants array come back together,
        /// and dedupByAddinId is the same optional parameter SearchByNumber takes.
        /// </summary>
        void GetMergedCallContactInfo(
            MergedCallModel call,
            out CrmContactInfoModel caller,
            out CrmContactInfoModel called,
            out CrmContactInfoModel[] participants,
            string dedupByAddinId = null
        );

        event EventHandler<RaiseCallActivitiesEventArgs> RaiseCallActivities;

        event EventHandler<FetchCrmInfoEventArgs> InfoFetched;

        event EventHandler<FetchCrmInfoEventArgs> CallInfoFetched;

        event EventHandler MergedCallContactInfoUpdated;

        event EventHandler LoadedAddinsChanged;

        event EventHandler CacheInfosChanged;

        event EventHandler AvailableAddinsChanged;
        
        Task<CrmAddressBookRecordModel> SaveRecord(CrmAddressBookRecordModel rec);

        Task DeleteRecord(CrmAddressBookRecordModel rec);

        CrmAddinModel FindAddinById(string addinId);

        CrmAddressBookRecordModel CreateEmptyRecord(CrmAddinModel addin, string crmAddinRecordTypeId);

        Task<CrmAddressBookRecordModel> GetRecord(CrmAddinModel addin, string crmAddinRecordId);

        /// <summary>
        /// Takes an optional call as state and a force flag defaulting to false, and resolves to a
        /// record.
        /// </summary>
        Task<CrmAddressBookRecordModel> DoAction(
            CrmAddinActionModel payload,
            ICallSourceModel state = null,
            bool force = false
        );

        Task DoDedup(ICallSourceModel call, CrmAddressBookRecordModel rec);

        /// <summary>
        /// The Decode methods turn unique-id strings back into an action, record type or record,
        /// each asynchronously.
        /// </summary>
        Task<CrmAddinActionModel> DecodeActionUniqueId(string actionUniqueId);

        Task<CrmAddressBookRecordTypeModel> DecodeRecordTypeUniqueId(string recordTypeUniqueId);
        Task<CrmAddressBookRecordModel> DecodeRecordUniqueId(string recordUniqueId);

        CrmAddressBookRecordTypeModel[] GetRecordTypesForAddin(CrmAddinModel addin);

        CrmAddinActionModel[] GetOtherActionsForAddin(CrmAddinModel addin);

        CrmAddinCacheInfoModel FindCacheInfo(string addinModelAddinId);
        
        Task<CrmAddinInfo[]> Unlock(string code);

        void EnqueueInfoByNumber(PhoneNumberModel contactNumber);
    }
}
