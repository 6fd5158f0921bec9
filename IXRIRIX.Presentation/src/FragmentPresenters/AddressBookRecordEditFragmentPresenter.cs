/*
 * Shows one CRM address book record named by the parent view's state, and saves or deletes it on
 * request. The state must carry an addin id plus a full record model, a record id to fetch, or a
 * record type id for a new empty record. A new record is allowed only when the addin supports
 * modifying. Each state change re-subscribes to the fragment's Op event and replaces the shown
 * view model, deactivating the old one first. Successful operations post a saved-record message,
 * flagged when the record was deleted.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.Mvp;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Modules;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
public class AddressBookRecordEditFragmentPresenter : FragmentPresenter<IAddressBookRecordEditFragment>, AddressBookRecordViewModel.IServices, CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices, ViewModelWithLifecycle.IOwner
{
    private readonly IEventBusService _eventBusService;

    public AddressBookRecordEditFragmentPresenter(ICrmAddinManager crmAddinManager, IViewPresenter parent,
                                                  IEventBusService eventBusService, IConfigManager configManager) : base(parent)
    {
        _eventBusService = eventBusService;
        CrmAddinManager = crmAddinManager;
        ConfigManager = configManager;
    }

    protected override void OnDetachFragment()
    {
        base.OnDetachFragment();
        // The current view model is deactivated on detach so it does not outlive the fragment.
        Fragment.RecordViewModel?.Deactivate(this);
        Fragment.Op -= FragmentOnOp;

        Parent.View.StateChanged -= ViewOnStateChanged;
    }

    protected override void OnAttachFragment()
    {
        base.OnAttachFragment();
        Parent.View.StateChanged += ViewOnStateChanged;
        // Applies a state that was set before this fragment attached.
        if (Parent.View.State != null)
            OnStateChanged();
    }

    private void OnStateChanged()
    {
        StateObject state = Parent.View.State;
        // A missing addin id throws at once, before any subscription or load.
        if (!state.Items.TryGetValue("#CrmAddinId", out var oAddinId))
            throw new InvalidOperationException("#CrmAddinId is missing!");

        var addin = CrmAddinManager.FindAddinById(oAddinId.ToString());
        string crmAddinRecordId = null;
        string crmAddinRecordTypeId = null;
        // Precedence runs from a record model, to a record id, to a type id; with none of them the
        // call throws.
        if (!state.Items.TryGetValue("#CrmAddressBookRecordModel", out var record))
        {
            if (state.Items.TryGetValue("#CrmAddinRecordId", out var oId))
                crmAddinRecordId = oId.ToString();
            else if (state.Items.TryGetValue("#CrmAddinTypeId", out oId))
            {
                // An empty record may only be created for an addin that reports the modify
                // feature.
                if (!addin.HasModifyFeature)
                    throw new InvalidOperationException("Addin is not editable!");
                crmAddinRecordTypeId = oId.ToString();
            }
            else throw new InvalidOperationException("Pass either type or id");
        }

        // This handler is removed before it is added, so repeated state changes keep a single
        // subscription.
        Fragment.Op -= FragmentOnOp;
        Fragment.Op += FragmentOnOp;
        // The record is loaded off the calling thread. The fragment is touched only inside
        // OnFragment; a failed load is logged.
        Task.Run(async () =>
        {
            // A record model taken from state is used as-is and cast to CrmAddressBookRecordModel
            // when wrapped.
            if (record == null)
            {
                if (!crmAddinRecordTypeId.IsNullOrEmpty())
                    record = CrmAddinManager.CreateEmptyRecord(addin, crmAddinRecordTypeId);
                else record = await CrmAddinManager.GetRecord(addin, crmAddinRecordId).ConfigureAwait(false);
            }

            OnFragment(f =>
            {
                f.RecordViewModel?.Deactivate(this);
                f.RecordViewModel =
                    new AddressBookRecordViewModel((CrmAddressBookRecordModel)record, this).ActivateInline(this);
            });
        }).ContinueWith(t => Logger.Exception(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
    }

    private void ViewOnStateChanged(object sender, System.EventArgs e)
    {
        OnStateChanged();
    }

    private async void FragmentOnOp(object sender, AddressBookRecordOpAsyncEventArgs e)
    {
        Logger.Trace();
        // A false result from InvokeStarting cancels the operation.
        if (!await e.InvokeStarting())
            return;

        Exception ex = null;
        // The view model and record are captured at the start, so both branches and the posted
        // message refer to the same record.
        AddressBookRecordViewModel vm = Fragment.RecordViewModel;
        CrmAddressBookRecordModel rec = Fragment.RecordViewModel.RecordModel;
        try
        {
            switch (e.Op)
            {
                case AddressBookRecordOpAsyncEventArgs.OpType.Save:
                    // Commit runs on the calling thread before the save moves to the thread pool.
                    vm.Commit();
                    await Task.Run(() => CrmAddinManager.SaveRecord(rec))
                              .ConfigureAwait(false);
                    break;
                case AddressBookRecordOpAsyncEventArgs.OpType.Delete:
                    await Task.Run(() => CrmAddinManager.DeleteRecord(rec))
                              .ConfigureAwait(false);
                    break;
                default:
                    throw new NotSupportedException(e.Op.ToString());
            }
        }
        catch (Exception exception)
        {
            // Exceptions are not logged here; they are handed to the fragment through
            // InvokeCompleted.
            ex = exception;
        }
        finally
        {
            // Completion is reported first; the saved-record message follows only when no
            // exception was caught.
            OnFragment(f => e.InvokeCompleted(ex));
            if (ex == null)
                _eventBusService.Post(new CrmRecordSavedEventBusMessage(rec){IsDeleted = e.Op == AddressBookRecordOpAsyncEventArgs.OpType.Delete});
        }
    }


    #region IServices

    #region AddressBookRecordViewModel.IServices

    public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
    /// <summary>
    /// Null when no fragment is attached.
    /// </summary>
    public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => Fragment?.ThumbnailImageProfileProvider;

    #endregion

    #region CrmAddinActionViewModel.IServices

    public ICrmAddinManager CrmAddinManager { get; }

    public IConfigManager ConfigManager { get; }
    public IAddinImageProfileProvider AddinImageProfileProvider => null;

    #endregion

    #endregion
}
}
