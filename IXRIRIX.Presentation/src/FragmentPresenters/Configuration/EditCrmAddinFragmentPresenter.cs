/*
 * Edits one CRM add-in's settings and lets the user test them before saving. Setting Addin builds
 * the view model that the fragment binds to, so it must happen before the fragment is attached.
 * Attaching wires the fragment's test and update events and the manager's cache notifications, and
 * detaching unwires them. Each test first writes the fragment's unsaved configuration to a shared
 * temporary storage, then loads, runs and unloads a throwaway instance on a worker thread, and
 * reports back through the event args on the fragment. SaveTo writes the configuration into the
 * add-in's own storage and records its hash and the view model settings in the blob.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration;

/// <summary>
/// Also acts as the services object for the record view models built from test search results, and
/// its three image profile providers return null.
/// </summary>
public class EditCrmAddinFragmentPresenter : FragmentPresenter<IEditCrmAddinCfgFragment>,
    ICfgFragmentPresenter,
    AddressBookRecordViewModel.IServices,
    CrmAddinActionViewModel.IServices,
    AddressBookRecordTypeViewModel.IServices
{
    private readonly IProductUpdateManager _productUpdateManager;
    private readonly UcSession _session;
    private readonly IKeyValueStorageFactory _keyValueStorageFactory;
    private readonly IEventBusService _eventBusService;
    /// <summary>
    /// Backing field for Addin; ViewModel is rebuilt from it on every assignment.
    /// </summary>
    private CrmAddinModel _addin;

    public CrmAddinModelViewModel ViewModel { get; private set; }

    public EditCrmAddinFragmentPresenter(ICrmAddinManager crmAddinManager, IProductUpdateManager productUpdateManager,
        UcSession session,
        IKeyValueStorageFactory keyValueStorageFactory, IViewPresenter parent,
        IEventBusService eventBusService, IConfigManager configManager) : base(parent)
    {
        _session = session;
        _keyValueStorageFactory = keyValueStorageFactory;
        _eventBusService = eventBusService;
        CrmAddinManager = crmAddinManager;
        _productUpdateManager = productUpdateManager;
        ConfigManager = configManager;
    }

    /// <summary>
    /// Each assignment creates a fresh view model and subscribes to it, and the handler captures
    /// this value, so name messages carry the model passed in that assignment.
    /// </summary>
    public CrmAddinModel Addin
    {
        get => _addin;
        set
        {
            _addin = value;
            ViewModel = new CrmAddinModelViewModel(value, _session);
            ViewModel.PropertyChanged += (sender, args) =>
            {
                // Only Name changes are posted, and the message carries NameOrDefault rather than
                // the raw name.
                if (args.PropertyName == nameof(CrmAddinModelViewModel.Name))
                {
                    _eventBusService.Post(
                        new CrmAddinNameChangedEventBusMessage(value, ViewModel.NameOrDefault));
                }
            };
        }
    }

    protected override void OnAttachFragment()
    {
        base.OnAttachFragment();
        // Throws before any handler is wired if Addin was never set.
        Addin.ThrowIfNull("Addin!");

        Fragment.PerformTestLoad += FragmentOnPerformTestLoad;
        Fragment.PerformTestSearch += FragmentOnPerformTestSearch;
        Fragment.PerformTestAction += FragmentOnPerformTestAction;

        Fragment.UpdateCrmAddin += FragmentOnUpdateCrmAddin;

        Fragment.Addin = ViewModel;

        CrmAddinManager.CacheInfosChanged += CrmAddinManagerOnCacheInfosChanged;

        // Initial pull of cache and version state; later cache changes arrive through
        // CacheInfosChanged.
        UpdateCacheInfo(Fragment);
        UpdateVersionInfo();
    }

    /// <summary>
    /// Runs the product update on the thread pool only when InvokeStarting resolves true, and posts
    /// a restart message only when the update returns true. Because of ConfigureAwait(false) the
    /// rest may run off the original context, so the result is reported through OnFragment.
    /// </summary>
    private async void FragmentOnUpdateCrmAddin(object sender, AsyncEventArgsWithResult<bool> e)
    {
        if (ViewModel == null)
        {
            return;
        }

        // The type is read before any await, so the update uses the add-in type shown when the
        // event fired.
        var type = ViewModel.AddinModel.Type;
        Exception exception = null;
        var res = false;
        try
        {
            if (await e.InvokeStarting().ConfigureAwait(false))
            {
                res = await Task.Run(() => _productUpdateManager.UpdateCrmAddin(type));
            }
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            // Completion is always reported, including when InvokeStarting declined, in which case
            // res is false and exception is null.
            OnFragment(_ =>
            {
                if (res)
                {
                    _eventBusService.Post(
                        new RestartRequiredEventBusMessage("New CRM has been added/updated. Restart required"));
                }

                e.InvokeCompleted(res, exception);
            });
        }
    }

    /// <summary>
    /// Fire-and-forget: a faulted or cancelled check is dropped and VersionInfo keeps its previous
    /// value.
    /// </summary>
    private void UpdateVersionInfo()
    {
        if (ViewModel == null)
        {
            return;
        }

        var type = ViewModel.AddinModel.Type;

        Task.Run(() =>
            VersionCheckerService.Default.CheckCrmAddinVersion(_session.CreateCrmVersionCheckInfo(), type)).ContinueWith(
            c =>
            {
                if (!c.IsFaulted && !c.IsCanceled)
                {
                    OnFragment(_ => ViewModel.VersionInfo = c.Result);
                }
            });
    }

    /// <summary>
    /// Takes the fragment so it can be passed straight to OnFragment. If the manager has no cache
    /// info for this add-in id, the view model's cache fields keep their previous values.
    /// </summary>
    private void UpdateCacheInfo(IEditCrmAddinCfgFragment fragment)
    {
        if (ViewModel == null)
        {
            return;
        }

        var info = CrmAddinManager.FindCacheInfo(ViewModel.AddinModel.AddinId);
        if (info == null)
        {
            return;
        }

        ViewModel.CacheError = info.Error;
        ViewModel.RecordsCountInProgress = info.RecordsCountInProgress;
        ViewModel.RecordsRemovedInProgress = info.RecordsRemovedInProgress;
        ViewModel.IsCacheInProgress = info.IsInProgress;
        ViewModel.IsDeltaCache = info.IsDeltaCache;
        ViewModel.TotalRecordsCount = info.TotalRecordsCount;
        ViewModel.LastCacheTime = info.LastCacheTime;
    }

    /// <summary>
    /// Routes the refresh through OnFragment instead of touching the view model directly from the
    /// manager's event.
    /// </summary>
    private void CrmAddinManagerOnCacheInfosChanged(object sender, System.EventArgs e)
    {
        OnFragment(UpdateCacheInfo);
    }

    /// <summary>
    /// Always returns "Test", so all three test handlers share one storage. When the fragment has a
    /// configuration, that storage is deleted first so keys from an earlier test don't linger, and
    /// then the current unsaved settings are written. With no configuration, whatever the storage
    /// already holds is used.
    /// </summary>
    private async Task<string> SaveTempConfig()
    {
        var tempId = "Test";
        if (Fragment.Configuration != null)
        {
            await _keyValueStorageFactory.DeleteCrmAddinStorage(tempId);
            var storage = _keyValueStorageFactory.GetCrmAddinStorage(tempId);
            await Fragment.Configuration.SaveConfig(storage);
        }

        return tempId;
    }

    /// <summary>
    /// Searches with e.Tel, picks the record whose Id equals e.RecordId or else the first one, and
    /// runs its first ShowRecord or ShowRecordInEditMode action. Nothing happens if no such action
    /// exists or the record's add-in doesn't implement IActionFeature. records is never filled, so
    /// completion always reports an empty array.
    /// </summary>
    private async void FragmentOnPerformTestAction(object sender, TestSearchEventArgs e)
    {
        Exception exception = null;
        AddressBookRecordViewModel[] records = Array.Empty<AddressBookRecordViewModel>();
        try
        {
            if (await e.InvokeStarting())
            {
                var tempId = await SaveTempConfig();

                await Task.Run(async () =>
                {
                    var instance = CrmAddinManager.CreateAddinInstance(Addin, tempId);
                    var store = _keyValueStorageFactory.GetCrmAddinStorage(tempId);
                    await instance.Load(store);
                    try
                    {
                        var res = await DoTestSearch(instance, e.Tel);
                        if (!res.Any())
                        {
                            // An empty result reaches the fragment as this exception through
                            // InvokeCompleted.
                            throw new UserFriendlyException("No records");
                        }

                        var rec = res.FirstOrDefault(f => f.Id == e.RecordId) ?? res.First();

                        var action = rec.GetActions().FirstOrDefault(f =>
                            f.Action is "ShowRecord" or "ShowRecordInEditMode");
                        var feature = action?.Record.CrmAddin as IActionFeature;
                        await (feature?.DoAction(action) ?? Task.CompletedTask);
                    }
                    finally
                    {
                        // Unload is in finally so a failing search or action still releases the
                        // instance; Load sits outside the try, so a failed Load skips Unload.
                        await instance.Unload();
                    }
                });
            }
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            OnFragment(_ => e.InvokeCompleted(records, exception));
        }
    }

    /// <summary>
    /// Throws if the instance has no search feature. An empty query searches with a null telephone
    /// number; otherwise the query is parsed using the session device hub's area. Count is fixed at
    /// 5.
    /// </summary>
    private async Task<AddressBookRecord[]> DoTestSearch(ICrmAddin instance, string query)
    {
        if (instance is not ISearchFeature sf)
        {
            throw new UserFriendlyException("Search is not supported");
        }

        var tel = query.IsNullOrEmpty()
            ? null
            : AreaProvider.Default.CreateNumber(query, _session.DeviceHub.Area);
        var sp = new SearchParameters { TelephoneNumber = tel, Count = 5 };
        Logger.Trace($"{instance.GetDescription()}#{instance.Id}: {sp.ToLogString()}");
        var res = await sf.Search(sp) ?? Array.Empty<AddressBookRecord>();
        // A null result from the connector is treated as no records.
        Logger.Trace($"{instance.GetDescription()}#{instance.Id} found {res?.Length ?? 0} records: [ {res.ToStringArray()} ]");
        return res;
    }

    /// <summary>
    /// Only checks that the saved configuration loads and unloads; the sole outcome is the
    /// exception, or null.
    /// </summary>
    private async void FragmentOnPerformTestLoad(object sender, AsyncEventArgs e)
    {
        Exception exception = null;
        try
        {
            if (await e.InvokeStarting())
            {
                var tempId = await SaveTempConfig();
                await Task.Run(async () =>
                {
                    var inst = CrmAddinManager.CreateAddinInstance(Addin, tempId);
                    var store = _keyValueStorageFactory.GetCrmAddinStorage(tempId);
                    await inst.Load(store);
                    await inst.Unload();
                });
            }
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            OnFragment(f => e.InvokeCompleted(exception));
        }
    }

    /// <summary>
    /// Records are converted while the instance is still loaded, using a model built from that
    /// instance. They are wrapped in view models only after the worker task returns.
    /// </summary>
    private async void FragmentOnPerformTestSearch(object sender, TestSearchEventArgs e)
    {
        Exception exception = null;
        AddressBookRecordViewModel[] records = Array.Empty<AddressBookRecordViewModel>();
        try
        {
            if (await e.InvokeStarting())
            {
                var tempId = await SaveTempConfig();
                var res = await Task.Run(async () =>
                {
                    var instance = CrmAddinManager.CreateAddinInstance(Addin, tempId);
                    var storage = _keyValueStorageFactory.GetCrmAddinStorage(tempId);
                    await instance.Load(storage);

                    try
                    {
                        var model = CrmAddinModel.FromAddin(instance);

                        var searchRes = await DoTestSearch(instance, e.Tel);
                        return searchRes.Select(s => CrmAddressBookRecordModel.FromRecord(model, s)).ToArray();
                    }
                    finally
                    {
                        await instance.Unload();
                    }
                });

                // Each view model receives this presenter as its services.
                records = res.Select(s => new AddressBookRecordViewModel(s, this)).ToArray();
            }
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            OnFragment(_ => e.InvokeCompleted(records, exception));
        }
    }

    /// <summary>
    /// Removes every handler that OnAttachFragment added.
    /// </summary>
    protected override void OnDetachFragment()
    {
        base.OnDetachFragment();

        Fragment.PerformTestSearch -= FragmentOnPerformTestSearch;
        Fragment.PerformTestAction -= FragmentOnPerformTestAction;
        Fragment.PerformTestLoad -= FragmentOnPerformTestLoad;

        Fragment.UpdateCrmAddin -= FragmentOnUpdateCrmAddin;

        CrmAddinManager.CacheInfosChanged -= CrmAddinManagerOnCacheInfosChanged;
    }

    /// <summary>
    /// Reuses the running instance with this add-in's id, or else creates one with no storage id,
    /// only to obtain its configuration object. That configuration is loaded from the storage keyed
    /// by instance.Id, and the fragment receives it even when it is null.
    /// </summary>
    public async Task LoadFrom(ConfigurationBlob blob)
    {
        var instance = CrmAddinManager.FindInstanceById(Addin.AddinId) ??
                       CrmAddinManager.CreateAddinInstance(Addin, null);
        var cfg = instance.CreateConfiguration();
        if (cfg != null)
        {
            await cfg.LoadConfig(_keyValueStorageFactory.GetCrmAddinStorage(instance.Id));
        }

        OnFragment(f => f.Configuration = cfg);
    }

    /// <summary>
    /// A failure while saving the configuration is only logged as a warning, and the hash is then
    /// taken from whatever the storage holds. With no configuration the hash stays null. The
    /// indexer assignment replaces any existing entry for this add-in id.
    /// </summary>
    public async Task SaveTo(ConfigurationBlob cfg)
    {
        var vm = ViewModel;
        var storage = _keyValueStorageFactory.GetCrmAddinStorage(vm.AddinModel.AddinId);
        string cfgHash = null;
        if (Fragment.Configuration != null)
        {
            try
            {
                await (Fragment.Configuration?.SaveConfig(storage) ?? Task.CompletedTask);
            }
            catch (Exception ex)
            {
                Logger.Warning($"Something wrong when saving the {vm.Name} ({vm.TypeName}) config: {ex.Message}");
            }

            cfgHash = await storage.CalcHash();
        }

        cfg.CrmAddins[vm.AddinModel.AddinId] = new ConfigurationBlob.CrmAddinBlob(vm.AddinModel.CrmAddinTypeId)
        {
            OsabKind = vm.OsabKind,
            Name = vm.Name,
            Cached = vm.Cached,
            Enabled = vm.Enabled,
            AutoPopOption = vm.AutoPopOption,
            CreateActivityOnCallEnd = vm.CreateActivityOnCallEnd,
            ShowActivityOnCall = vm.ShowActivityOnCall,
            EnableActivitiesOnInternalNumbers = vm.EnableActivitiesOnInternalNumbers,
            Priority = vm.Priority,
            ConfigurationHash = cfgHash,
            CacheFrequency = vm.CacheFrequency,
            CacheFrequencyUnit = vm.CacheFrequencyUnit,
            RelatedDataEnabled = vm.RelatedDataEnabled
        };
    }

    /// <summary>
    /// Null here, as are the other image profile providers below.
    /// </summary>
    public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
    public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;

    public ICrmAddinManager CrmAddinManager { get; }

    public IConfigManager ConfigManager { get; }

    public IAddinImageProfileProvider AddinImageProfileProvider => null;
}
