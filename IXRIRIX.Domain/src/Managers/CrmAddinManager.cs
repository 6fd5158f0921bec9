using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Extensions;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    // Keeps the configured CRM add-ins loaded and answers lookups, record edits and actions through them.
    public class CrmAddinManager : ICrmAddinManager
    {
        private class Entry
        {
            public CrmAddinModel Model;
            public ICrmAddin Addin;
            public string BlobJson;
        }

        private class CallEntry
        {
            public MergedCallModel Call;
            public Task Lookup;
            public string Parties;
            public CrmContactInfoModel Caller, Called;
            public CrmContactInfoModel[] Participants = new CrmContactInfoModel[0];
            public bool Popped, Completed;
        }

        private readonly UcSession _session;
        private readonly ICrmAddinFactory _factory;
        private readonly ICrmAddinLegacyFactory _legacyFactory;
        private readonly IKeyValueStorageFactory _storageFactory;
        private readonly ICachePersisitence _cache;
        private readonly CrmAddinInfo[] _infos;
        private readonly SemaphoreSlim _reloadLock = new SemaphoreSlim(1, 1);
        private readonly CursorKeeper _cursorKeeper = new CursorKeeper();
        private readonly ConcurrentDictionary<string, CursorParameters> _cursorParams = new ConcurrentDictionary<string, CursorParameters>();
        private readonly ConcurrentDictionary<string, CrmAddinCacheInfoModel> _cacheInfos = new ConcurrentDictionary<string, CrmAddinCacheInfoModel>();
        private readonly ConcurrentDictionary<string, AddinRecord> _records = new ConcurrentDictionary<string, AddinRecord>();
        private readonly ConcurrentDictionary<string, CrmAddressBookRecordModel> _recordModels = new ConcurrentDictionary<string, CrmAddressBookRecordModel>();
        private readonly ConcurrentDictionary<string, CrmAddinActionModel> _actions = new ConcurrentDictionary<string, CrmAddinActionModel>();
        private readonly ConcurrentDictionary<string, CrmAddressBookRelatedDataRecordModel[]> _related = new ConcurrentDictionary<string, CrmAddressBookRelatedDataRecordModel[]>();
        private readonly ConcurrentDictionary<string, CrmAddressBookRecordModel> _dedup = new ConcurrentDictionary<string, CrmAddressBookRecordModel>();
        private readonly ConcurrentDictionary<string, bool> _activitiesDone = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, bool> _enqueued = new ConcurrentDictionary<string, bool>();
        private readonly Dictionary<string, CallEntry> _calls = new Dictionary<string, CallEntry>();
        private List<Entry> _loaded = new List<Entry>();

        public CrmAddinManager(UcSession session, ICrmAddinFactory factory, IKeyValueStorageFactory storageFactory, ICachePersisitence cache,
            IEnumerable<CrmAddinInfo> infos, ICrmAddinLegacyFactory legacyFactory = null)
        {
            _session = session;
            _factory = factory;
            _legacyFactory = legacyFactory;
            _storageFactory = storageFactory;
            _cache = cache;
            _infos = infos.ToArray();

            _cursorKeeper.Started += CursorKeeperOnStarted;
            _cursorKeeper.NextResult += CursorKeeperOnNextResult;
            _cursorKeeper.Completed += CursorKeeperOnCompleted;

            _session.LoggedIn += (s, e) => Task.Run(OnLoggedIn);
            _session.ConfigurationUpdated += (s, e) => Task.Run(Reload);
            _session.MergedCallHub.MergedCallsChanged += MergedCallHubOnMergedCallsChanged;

            // A session that is already logged in raises no LoggedIn for this instance.
            if (_session.IsLoggedIn)
                Task.Run(OnLoggedIn);
        }

        public event EventHandler<RaiseCallActivitiesEventArgs> RaiseCallActivities;
        public event EventHandler<FetchCrmInfoEventArgs> InfoFetched;
        public event EventHandler<FetchCrmInfoEventArgs> CallInfoFetched;
        public event EventHandler MergedCallContactInfoUpdated;
        public event EventHandler LoadedAddinsChanged;
        public event EventHandler CacheInfosChanged;
        public event EventHandler AvailableAddinsChanged;

        #region Add-in kinds and licences

        public CrmAddinInfo GetCrmAddinInfo(string crmAddinTypeId) =>
            _infos.FirstOrDefault(f => string.Equals(f.Type.AddinTypeId, crmAddinTypeId, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<CrmAddinInfo> AllAvailableAddins => _infos;

        // Add-ins that sign in with the user's own credentials (cloud or server contacts).
        public IEnumerable<CrmAddinInfo> PermanentAddins =>
            _infos.Where(w => typeof(IPersistentCrmAddin).IsAssignableFrom(w.Type.GetRealType() ?? typeof(object)));

        public IEnumerable<CrmAddinInfo> AvailableAddinsToShow => _infos.Except(PermanentAddins);

        // Licensed (one pack names the type, or "*"), or unlocked on this machine; without licence checking all are owned.
        public IEnumerable<CrmAddinInfo> OwnedAddins
        {
            get
            {
                if (!UcEnvironment.CheckLicense || _session.IsAllCrmAddins)
                    return _infos;
                var owned = _session.LicenseCrmAddins.ToSet(StringComparer.OrdinalIgnoreCase);
                UcEnvironment.UnlockedAddins.ToEnumerableWithNullCheck().ForEach(f => owned.Add(f));
                return _infos.Where(w => owned.Contains(w.Type.AddinTypeId) || owned.Contains(w.Type.TypeFullName)).ToArray();
            }
        }

        // Types on the vendor's add-in list that are not installed here.
        public async Task<CrmAddinInfo[]> GetUnrecognizedAddins()
        {
            var list = await VersionCheckerService.Default.FetchCrmAddinInfo(_session.CreateCrmVersionCheckInfo());
            return list.Where(w => !w.Key.IsNullOrEmpty() && GetCrmAddinInfo(w.Key) == null)
                .GroupBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
                .Select(s => new CrmAddinInfo(new CrmAddinType(s.Key, null, false))).ToArray();
        }

        // No service here validates unlock codes, so no code unlocks anything.
        public Task<CrmAddinInfo[]> Unlock(string code)
        {
            Logger.Warning("Unlock code rejected");
            throw new UserFriendlyException("The unlock code is not valid");
        }

        #endregion

        #region Loading

        public IEnumerable<CrmAddinModel> LoadedAddins => _loaded.Select(s => s.Model).ToArray();

        public CrmAddinModel FindAddinById(string addinId) => _loaded.FirstOrDefault(f => f.Model.AddinId == addinId)?.Model;

        public ICrmAddin FindInstanceById(string addinId) => _loaded.FirstOrDefault(f => f.Model.AddinId == addinId)?.Addin;

        public ICrmAddin CreateAddinInstance(CrmAddinModel model, string id = null)
        {
            if (model.Type.IsLegacy)
                return _legacyFactory?.CreateLegacyCrmAddin(model.Type, id) ?? throw new NotSupportedException($"No host for legacy add-in {model.Type}");
            var type = model.Type.GetRealType() ?? throw new NotSupportedException($"Add-in {model.Type} is not installed");
            return _factory.CreateCrmAddin(type, id);
        }

        private async Task OnLoggedIn()
        {
            try
            {
                await _cache.Initialize(_session.Credentials?.Username);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            await Reload();
        }

        // Brings the loaded set in line with the configuration: new or changed entries are (re)loaded, removed ones unloaded.
        private async Task Reload()
        {
            await _reloadLock.WaitAsync();
            try
            {
                var cfg = _session.GetConfigurationBlob();
                var wanted = cfg.CrmAddins.Select(s => new { Id = s.Key, Blob = s.Value, Json = JsonConvert.SerializeObject(s.Value) }).ToList();
                var permanentType = cfg.Items.GetValueOrDefault("ConfigurationItems.PermanentContactsAddinTypeId");
                var permanent = PermanentAddins.FirstOrDefault(f => f.Type.AddinTypeId == permanentType);
                if (permanent != null)
                    wanted.Add(new { Id = permanent.Type.AddinTypeId, Blob = new ConfigurationBlob.CrmAddinBlob(permanent.Type.AddinTypeId), Json = "permanent" });

                var old = _loaded;
                var result = new List<Entry>();
                foreach (var w in wanted)
                {
                    var keep = old.FirstOrDefault(f => f.Model.AddinId == w.Id && f.BlobJson == w.Json);
                    if (keep != null)
                    {
                        result.Add(keep);
                        continue;
                    }
                    var info = GetCrmAddinInfo(w.Blob.CrmAddinTypeId);
                    if (info == null)
                    {
                        Logger.Warning($"Unknown CRM add-in type {w.Blob.CrmAddinTypeId} ({w.Id})");
                        continue;
                    }
                    var persistence = w.Json == "permanent" ? CrmAddinPersistence.PersistentDynamic : CrmAddinPersistence.PersistentNormal;
                    result.Add(new Entry { Model = CrmAddinModel.FromBlob(info, w.Blob, w.Id, null, persistence), BlobJson = w.Json });
                }

                foreach (var o in old.Where(o => !result.Contains(o)))
                    await UnloadEntry(o);
                _loaded = result;
                await Task.WhenAll(result.Where(w => w.Addin == null && w.Model.Enabled).Select(LoadEntry));
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            finally
            {
                _reloadLock.Release();
            }
            LoadedAddinsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private async Task LoadEntry(Entry e)
        {
            var model = e.Model;
            try
            {
                var addin = CreateAddinInstance(model, model.AddinId);
                e.Addin = addin;
                if (e.BlobJson == "permanent" && addin is IPersistentCrmAddin p)
                    await p.LoadWithCredentials(_session.Credentials, _session.PartnerId);
                else
                    await addin.Load(_storageFactory.GetCrmAddinStorage(model.AddinId));
                model.Error = null;
                model.IsReady = true;
                Logger.Info($"CRM add-in {model.Name}#{model.AddinId} loaded");
                if (model.Cached && addin is ICursorFeature)
                    StartCaching(model, addin);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                model.Error = ex;
                model.IsReady = false;
            }
        }

        private async Task UnloadEntry(Entry e)
        {
            if (e.Addin == null) return;
            _cursorKeeper.Remove(e.Addin);
            _cacheInfos.TryRemove(e.Model.AddinId, out _);
            try
            {
                await e.Addin.Unload();
                (e.Addin as IDisposable)?.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        // Ready add-ins, optionally only one.
        private Entry[] Ready(string addinId = null) =>
            _loaded.Where(w => w.Model.Enabled && w.Model.IsReady && w.Addin != null && (addinId == null || w.Model.AddinId == addinId)).ToArray();

        private Entry EntryOf(CrmAddinModel model) =>
            _loaded.FirstOrDefault(f => f.Model.AddinId == model?.AddinId && f.Addin != null) ?? throw new InvalidOperationException($"CRM add-in {model?.Name} is not loaded");

        #endregion

        #region Cache

        public IEnumerable<CrmAddinCacheInfoModel> CacheInfos => _cacheInfos.Values.ToArray();

        public CrmAddinCacheInfoModel FindCacheInfo(string addinModelAddinId) => _cacheInfos.GetValueOrDefault(addinModelAddinId);

        private void StartCaching(CrmAddinModel model, ICrmAddin addin)
        {
            var unit = model.CacheFrequencyUnit;
            var n = model.CacheFrequency > 0 ? model.CacheFrequency : 60;
            var freq = unit == CacheFrequencyUnit.Seconds ? TimeSpan.FromSeconds(n) : unit == CacheFrequencyUnit.HourHourly ? TimeSpan.FromHours(n) : TimeSpan.FromMinutes(n);
            var p = new CursorParameters { StartFromTheBeginning = true };
            _cursorParams[addin.Id] = p;
            _cursorKeeper.TryRegister(addin, p, freq);
        }

        private void CursorKeeperOnStarted(object sender, CursorKeeper.AddinEventArgs e)
        {
            var model = FindAddinById(e.Addin.Id);
            if (model == null) return;
            var full = _cursorParams.GetValueOrDefault(e.Addin.Id)?.StartFromTheBeginning ?? true;
            _cacheInfos[model.AddinId] = new CrmAddinCacheInfoModel(model, !full);
            if (full)
                _cache.Prepare(model.AddinId).GetAwaiter().GetResult();
            CacheInfosChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void CursorKeeperOnNextResult(object sender, CursorKeeper.NextResultEventArgs e)
        {
            var items = e.Operations.Where(w => w.AddressBookRecord != null)
                .Select(s => new KeyValuePair<CursorOperationType, CacheItem>(s.OperationType, new CacheItem(s.AddressBookRecord))).ToArray();
            _cache.UpdateItems(e.Addin.Id, items).GetAwaiter().GetResult();
            var info = _cacheInfos.GetValueOrDefault(e.Addin.Id);
            if (info != null) info.RecordsCountInProgress += items.Length;
            CacheInfosChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void CursorKeeperOnCompleted(object sender, CursorKeeper.AddinEventArgs e)
        {
            var info = _cacheInfos.GetValueOrDefault(e.Addin.Id);
            try
            {
                _cache.Complete(e.Addin.Id, e.Error == null && info?.IsDeltaCache == false).GetAwaiter().GetResult();
                if (info != null)
                {
                    info.TotalRecordsCount = _cache.GetRecordsCount(e.Addin.Id).GetAwaiter().GetResult();
                    info.LastCacheTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            if (info != null)
            {
                info.IsInProgress = false;
                info.Error = e.Error?.Message;
            }
            CacheInfosChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion

        #region Records and record types

        public IEnumerable<CrmAddressBookRecordTypeModel> RecordTypes =>
            Ready().SelectMany(s => s.Addin.RecordTypes.ToEnumerableWithNullCheck().Select(t => CrmAddressBookRecordTypeModel.FromRecordType(s.Model, t))).ToArray();

        public IEnumerable<CrmRelatedDataRecordTypeModel> RelatedRecordTypes =>
            RecordTypes.Where(w => w.Addin.HasRelatedDataFeature && w.Addin.RelatedDataEnabled).SelectMany(s => s.RelatedRecordTypes).ToArray();

        public CrmAddressBookRecordTypeModel[] GetRecordTypesForAddin(CrmAddinModel addin) => RecordTypes.Where(w => w.AddinId == addin.AddinId).ToArray();

        public CrmAddinActionModel[] GetOtherActionsForAddin(CrmAddinModel addin)
        {
            try
            {
                var actions = (FindInstanceById(addin.AddinId) as IActionFeature)?.GetActions(null);
                return actions.ToEnumerableWithNullCheck().Select(s => Register(CrmAddinActionModel.FromOtherAction(addin, s))).ToArray();
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return new CrmAddinActionModel[0];
            }
        }

        private CrmAddinActionModel Register(CrmAddinActionModel a)
        {
            _actions[a.UniqueId] = a;
            return a;
        }

        // Model of a record, remembered with its record and actions so that unique ids can be decoded later.
        private CrmAddressBookRecordModel ToModel(CrmAddinModel addin, AddressBookRecord record)
        {
            var m = CrmAddressBookRecordModel.FromRecord(addin, record);
            _records[m.UniqueId] = record;
            _recordModels[m.UniqueId] = m;
            m.Actions.ForEach(a => Register(a));
            return m;
        }

        public CrmAddressBookRecordModel CreateEmptyRecord(CrmAddinModel addin, string crmAddinRecordTypeId)
        {
            var mf = EntryOf(addin).Addin as IModifyFeature ?? throw new NotSupportedException($"{addin.Name} cannot create records");
            return ToModel(addin, mf.CreateEmptyRecord(crmAddinRecordTypeId));
        }

        public async Task<CrmAddressBookRecordModel> GetRecord(CrmAddinModel addin, string crmAddinRecordId)
        {
            var e = EntryOf(addin);
            var recs = await SearchIn(e, new SearchParameters { Id = crmAddinRecordId, Count = 1, WithPictures = true });
            return recs.FirstOrDefault();
        }

        // Writes the model's field values into the record the add-in gave, by descriptor id, then saves it.
        public async Task<CrmAddressBookRecordModel> SaveRecord(CrmAddressBookRecordModel rec)
        {
            var e = EntryOf(rec.Addin);
            var mf = e.Addin as IModifyFeature ?? throw new NotSupportedException($"{rec.Addin.Name} cannot save records");
            var record = _records.GetValueOrDefault(rec.UniqueId) as AddressBookRecord ?? mf.CreateEmptyRecord(rec.RecordType.RecordTypeId);
            foreach (var g in rec.Fields.GroupBy(g => g.DescriptorId))
            {
                var fields = record.Fields.Where(w => w.Descriptor.Id == g.Key).ToArray();
                var values = g.ToArray();
                for (var i = 0; i < Math.Min(fields.Length, values.Length); i++)
                    fields[i].Value = values[i].Value;
            }
            var saved = await mf.Save(record);
            _related.TryRemove(rec.UniqueId, out _);
            return ToModel(rec.Addin, saved ?? record);
        }

        public async Task DeleteRecord(CrmAddressBookRecordModel rec)
        {
            var mf = EntryOf(rec.Addin).Addin as IModifyFeature ?? throw new NotSupportedException($"{rec.Addin.Name} cannot delete records");
            var record = _records.GetValueOrDefault(rec.UniqueId) as AddressBookRecord ?? rec.CreateEmpty(mf as ICrmAddin);
            await mf.Delete(record);
            _records.TryRemove(rec.UniqueId, out _);
            _recordModels.TryRemove(rec.UniqueId, out _);
        }

        public async Task<CrmAddressBookRecordModel> QuickCreateNewRecordAndSave(string recordTypeId, string contactName, string company, string phone,
            string phoneTypeId, string notes, string email, string firstName = null, string lastName = null)
        {
            var rt = RecordTypes.FirstOrDefault(f => f.UniqueId == recordTypeId) ?? RecordTypes.FirstOrDefault(f => f.RecordTypeId == recordTypeId)
                ?? throw new InvalidOperationException($"Unknown record type {recordTypeId}");
            var mf = EntryOf(rt.Addin).Addin as IModifyFeature ?? throw new NotSupportedException($"{rt.Addin.Name} cannot create records");
            var record = mf.CreateEmptyRecord(rt.RecordTypeId);
            void Set(FieldWellKnownName n, string v)
            {
                if (!v.IsNullOrEmpty()) record.SetValue(n, v);
            }
            Set(FieldWellKnownName.ContactName, contactName);
            Set(FieldWellKnownName.CompanyName, company);
            Set(FieldWellKnownName.Notes, notes);
            Set(FieldWellKnownName.Email, email);
            Set(FieldWellKnownName.FirstName, firstName);
            Set(FieldWellKnownName.LastName, lastName);
            if (!phone.IsNullOrEmpty())
            {
                var field = record.Fields.FirstOrDefault(f => f.Descriptor.Id == phoneTypeId);
                if (field != null) field.Value = phone;
                else record.SetValue(FieldWellKnownName.Phone, phone);
            }
            var saved = await mf.Save(record);
            return ToModel(rt.Addin, saved ?? record);
        }

        public async Task<CrmAddressBookRelatedDataRecordModel[]> FetchRelatedData(CrmAddressBookRecordModel record, bool force, ISet<string> ignoreRelatedDataTypes = null)
        {
            var addin = record.Addin;
            if (!addin.HasRelatedDataFeature || !addin.RelatedDataEnabled || !(FindInstanceById(addin.AddinId) is IRelatedDataFeature rf)
                || !(_records.GetValueOrDefault(record.UniqueId) is AddressBookRecord abr))
                return new CrmAddressBookRelatedDataRecordModel[0];
            if (!force && _related.TryGetValue(record.UniqueId, out var cached))
                return cached;

            var types = abr.Type.RelatedDataRecordTypes.ToEnumerableWithNullCheck().Where(w => ignoreRelatedDataTypes == null ||
                !ignoreRelatedDataTypes.Contains(w.Id) && !ignoreRelatedDataTypes.Contains(CrmRelatedDataRecordTypeModel.FromRecordTypeAndRelatedDataRecordType(record.RecordType, w).UniqueId)).ToArray();
            if (!types.Any())
                return new CrmAddressBookRelatedDataRecordModel[0];
            var res = await rf.GetRelatedData(abr, types, 0, 20);
            var models = res.ToEnumerableWithNullCheck().OfType<RelatedDataRecord>().Select(s =>
            {
                var m = new CrmAddressBookRelatedDataRecordModel(record, addin, s);
                _records[m.UniqueId] = s;
                m.Actions.ToEnumerableWithNullCheck().ForEach(a => Register(a));
                return m;
            }).ToArray();
            _related[record.UniqueId] = models;
            return models;
        }

        public Task<CrmAddinActionModel> DecodeActionUniqueId(string actionUniqueId) => Task.FromResult(_actions.GetValueOrDefault(actionUniqueId));

        public Task<CrmAddressBookRecordTypeModel> DecodeRecordTypeUniqueId(string recordTypeUniqueId) =>
            Task.FromResult(RecordTypes.FirstOrDefault(f => f.UniqueId == recordTypeUniqueId));

        public Task<CrmAddressBookRecordModel> DecodeRecordUniqueId(string recordUniqueId) => Task.FromResult(_recordModels.GetValueOrDefault(recordUniqueId));

        #endregion

        #region Search

        // Live search, or the cache for cached add-ins.
        private async Task<CrmAddressBookRecordModel[]> SearchIn(Entry e, SearchParameters sp)
        {
            AddressBookRecord[] recs;
            if (e.Model.Cached)
                recs = await _cache.Search(e.Addin, sp);
            else if (e.Addin is ISearchFeature sf)
                recs = await sf.Search(sp);
            else
                recs = null;
            return recs.ToEnumerableWithNullCheck().Where(w => w != null).Select(s => ToModel(e.Model, s)).ToArray();
        }

        private async Task<CrmAddinSearchResultModel[]> SearchAll(Func<SearchParameters> sp, Entry[] entries, Action<CrmAddinModel> begin = null, Action<CrmAddinSearchResultModel> end = null)
        {
            return await Task.WhenAll(entries.Where(w => w.Model.Cached || w.Model.HasSearchFeature).Select(async e =>
            {
                CrmAddinSearchResultModel r;
                begin?.Invoke(e.Model);
                try
                {
                    r = new CrmAddinSearchResultModel(e.Model, await SearchIn(e, sp()));
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    r = new CrmAddinSearchResultModel(e.Model, new CrmAddressBookRecordModel[0], ex);
                }
                end?.Invoke(r);
                return r;
            }));
        }

        private CrmContactInfoModel ToContactInfo(CrmAddinSearchResultModel[] results, PhoneNumberModel number, string email)
        {
            var ids = results.Select(s => s.AddinId).ToSet();
            var canAdd = RecordTypes.Where(w => w.CanCreate && w.Addin.HasModifyFeature && ids.Contains(w.AddinId)).ToArray();
            var other = Ready().Where(w => ids.Contains(w.Model.AddinId)).SelectMany(s => GetOtherActionsForAddin(s.Model)).ToArray();
            return new CrmContactInfoModel(results, number, email, canAdd, other);
        }

        public async Task<CrmContactInfoModel> SearchByNumber(PhoneNumberModel number, int count, ICallSourceModel call = null, string dedupByAddinId = null)
        {
            var results = await SearchAll(() => new SearchParameters { TelephoneNumber = number.ToPhoneNumber(), Count = count, WithPictures = true }, Ready(dedupByAddinId));
            var info = ToContactInfo(ApplyDedup(results, call, dedupByAddinId), number, null);
            InfoFetched?.Invoke(this, new FetchCrmInfoEventArgs(number, info) { Call = call as MergedCallModel });
            return info;
        }

        public async Task<CrmContactInfoModel> SearchByEmail(string email, int count)
        {
            var results = await SearchAll(() => new SearchParameters { EmailAddress = email, Count = count, WithPictures = true }, Ready());
            return ToContactInfo(results, null, email);
        }

        public async Task Search(SearchParametersModel query, string addinId, Action<CrmAddinSearchResultModel> endSearchCallback, Action<CrmAddinModel> beginSearchCallback = null)
        {
            await SearchAll(() => query.ToSearchParameters(_session.DeviceHub.Area), Ready(addinId), beginSearchCallback, endSearchCallback);
        }

        public void EnqueueInfoByNumber(PhoneNumberModel contactNumber)
        {
            if (contactNumber?.Tel == null || !_enqueued.TryAdd(contactNumber.Tel, true)) return;
            Task.Run(async () =>
            {
                try
                {
                    await SearchByNumber(contactNumber, 2);
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
                finally
                {
                    _enqueued.TryRemove(contactNumber.Tel, out _);
                }
            });
        }

        #endregion

        #region Calls

        private static string DedupKey(string callId, string addinId) => callId + "|" + addinId;

        // With an add-in named, only its results count, narrowed to the record the user picked for this call.
        private CrmAddinSearchResultModel[] ApplyDedup(CrmAddinSearchResultModel[] results, ICallSourceModel call, string addinId)
        {
            if (addinId == null) return results;
            var picked = call == null ? null : _dedup.GetValueOrDefault(DedupKey(call.Id, addinId));
            return results.Where(w => w.AddinId == addinId)
                .Select(s => picked == null ? s : new CrmAddinSearchResultModel(s.Addin, new[] { picked })).ToArray();
        }

        private CrmContactInfoModel Narrow(CrmContactInfoModel c, ICallSourceModel call, string addinId) =>
            c == null || addinId == null ? c : ToContactInfo(ApplyDedup(c.OriginalResults, call, addinId), c.CreatedFromNumber, c.CreatedFromEmail);

        public void GetMergedCallContactInfo(MergedCallModel call, out CrmContactInfoModel caller, out CrmContactInfoModel called, out CrmContactInfoModel[] participants,
            string dedupByAddinId = null)
        {
            CallEntry e;
            lock (_calls) e = _calls.GetValueOrDefault(call.Id);
            caller = Narrow(e?.Caller, call, dedupByAddinId);
            called = Narrow(e?.Called, call, dedupByAddinId);
            participants = e?.Participants.Select(s => Narrow(s, call, dedupByAddinId)).ToArray() ?? new CrmContactInfoModel[0];
            if (dedupByAddinId != null && e != null && caller?.IsEmpty != false && called?.IsEmpty != false && participants.All(a => a.IsEmpty))
            {
                // A record created for the call: it stands for the remote party.
                var picked = _dedup.GetValueOrDefault(DedupKey(call.Id, dedupByAddinId));
                if (picked != null)
                {
                    var info = new CrmContactInfoModel(new[] { new CrmAddinSearchResultModel(picked.Addin, new[] { picked }) }, call.Direction == CallDirection.Outgoing ? call.CalledContact?.Number : call.CallerContact?.Number);
                    if (call.Direction == CallDirection.Outgoing) called = info;
                    else caller = info;
                }
            }
        }

        public Task DoDedup(ICallSourceModel call, CrmAddressBookRecordModel rec)
        {
            _dedup[DedupKey(call.Id, rec.Addin.AddinId)] = rec;
            MergedCallContactInfoUpdated?.Invoke(this, System.EventArgs.Empty);
            return Task.CompletedTask;
        }

        private void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
        {
            var current = _session.MergedCallHub.MergedCalls;
            var toPop = new List<CallEntry>();
            var ended = new List<CallEntry>();
            lock (_calls)
            {
                foreach (var call in current)
                {
                    if (!_calls.TryGetValue(call.Id, out var entry))
                        entry = _calls[call.Id] = new CallEntry { Call = call };
                    entry.Call = call;
                    // Looked up again once a party's number is known or changes (an outgoing call learns its callee after it starts).
                    var parties = call.CallerContact?.DialString + "|" + call.CalledContact?.DialString;
                    if (entry.Parties != parties && (entry.Lookup?.IsCompleted ?? true))
                    {
                        entry.Parties = parties;
                        entry.Lookup = Task.Run(() => LookupCall(entry));
                    }
                    if (entry.Lookup.IsCompleted && !entry.Popped) toPop.Add(entry);
                }
                foreach (var entry in _calls.Values.Where(w => !w.Completed && current.All(a => a.Id != w.Call.Id)).ToArray())
                {
                    entry.Completed = true;
                    entry.Call = entry.Call.ToCompleted();
                    ended.Add(entry);
                }
                // Completed calls are kept a while for dedup prompts that come after the call.
                foreach (var old in _calls.Where(w => w.Value.Completed).Select(s => s.Key).Reverse().Skip(20).ToArray())
                    _calls.Remove(old);
            }
            toPop.ForEach(TryAutoPop);
            foreach (var entry in ended)
                entry.Lookup.ContinueWith(t => OnRaiseCallActivities(entry));
        }

        // Looks up every party of the call but this user's own line.
        private async Task LookupCall(CallEntry entry)
        {
            var call = entry.Call;
            var local = call.LocalParty?.DialString;
            async Task<CrmContactInfoModel> Find(ContactModel c)
            {
                if (c == null || !local.IsNullOrEmpty() && c.DialString == local) return null;
                try
                {
                    CrmContactInfoModel info = null;
                    if (c.Number != null && !c.Number.Tel.IsNullOrEmpty())
                        info = await SearchByNumber(c.Number, 2, call);
                    else if (!c.Email.IsNullOrEmpty())
                        info = await SearchByEmail(c.Email, 2);
                    if (info != null)
                        CallInfoFetched?.Invoke(this, new FetchCrmInfoEventArgs(c.Number, info) { Call = call });
                    return info;
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                    return null;
                }
            }

            entry.Caller = await Find(call.CallerContact);
            entry.Called = await Find(call.CalledContact);
            entry.Participants = (await Task.WhenAll(call.Participants.ToEnumerableWithNullCheck().Select(Find))).Where(w => w != null).ToArray();
            MergedCallContactInfoUpdated?.Invoke(this, System.EventArgs.Empty);
            TryAutoPop(entry);
        }

        // Offers the live call once to the activity handlers, for the automatic screen pop.
        private void TryAutoPop(CallEntry entry)
        {
            lock (_calls)
            {
                if (entry.Popped || entry.Completed || !entry.Call.CanAutoPopup(CallState.Ringing | CallState.Connected)) return;
                entry.Popped = true;
            }
            OnRaiseCallActivities(entry);
        }

        private void OnRaiseCallActivities(CallEntry entry)
        {
            var contacts = new[] { entry.Caller, entry.Called }.Concat(entry.Participants).Where(w => w != null && !w.IsEmpty).ToArray();
            if (contacts.Any())
                RaiseCallActivities?.Invoke(this, new RaiseCallActivitiesEventArgs(entry.Call, contacts));
        }

        // Activity actions log the call through IActivityActionFeature; automatic ones run once per call and action.
        public async Task<CrmAddressBookRecordModel> DoAction(CrmAddinActionModel payload, ICallSourceModel state = null, bool force = false)
        {
            if (payload.IsMultiple) return null;
            var af = FindInstanceById(payload.Addin.AddinId) as IActionFeature ?? throw new NotSupportedException($"{payload.Addin.Name} has no actions");
            var record = payload.Record != null ? _records.GetValueOrDefault(payload.Record.UniqueId)
                : payload.RelatedRecord != null ? _records.GetValueOrDefault(payload.RelatedRecord.UniqueId) : null;
            var action = af.GetActions(record).ToEnumerableWithNullCheck().FirstOrDefault(f => f.Action == payload.ActionId)
                         ?? new AddinAction(record, payload.ActionId, payload.SpecialKind, payload.Url);
            var isActivity = payload.ActionId == AddinAction.CommonActions.CreatePhoneActivity || payload.ActionId == AddinAction.CommonActions.CreatePhoneActivityAndShow
                             || payload.ActionId == AddinAction.CommonActions.CreatePhoneActivityAndEdit;
            if (isActivity && state != null && af is IActivityActionFeature aaf)
            {
                if (!force && !_activitiesDone.TryAdd(DedupKey(state.Id, payload.UniqueId), true))
                    return payload.Record;
                Logger.Info($"Creating call activity {payload.ActionId} in {payload.Addin.Name} for call {state.Id}");
                var created = await aaf.DoActivityAction(action, state.ToActivityObject());
                return created is AddressBookRecord abr ? ToModel(payload.Addin, abr) : payload.Record;
            }
            await af.DoAction(action);
            return payload.Record;
        }

        #endregion
    }
}
