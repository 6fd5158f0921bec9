/*
 * Fills the fragment with view models for the CRM record types that can be created, gated by the
 * ADD_RECORD session feature. Types come from the addin manager on attach and whenever the loaded
 * addins change. A parent state holding contact info supplies its own list instead. Without the
 * feature the list is set to empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.Mvp;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Modules;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
public class AddressBookRecordTypeListFragmentPresenter : FragmentPresenter<IAddressBookRecordTypeListFragment>, AddressBookRecordTypeViewModel.IServices, ViewModelWithLifecycle.IOwner
{
    private readonly UcSession _session;
    public ICrmAddinManager CrmAddinManager { get; }


    public AddressBookRecordTypeListFragmentPresenter(ICrmAddinManager crmAddinManager, UcSession session, IViewPresenter parent): base(parent)
    {
        CrmAddinManager = crmAddinManager;
        _session = session;
    }

    protected override void OnAttachFragment()
    {
        base.OnAttachFragment();

        // Unsubscribed in OnDetachFragment, so each attach holds one subscription.
        CrmAddinManager.LoadedAddinsChanged += CrmAddinManagerOnLoadedAddinsChanged;
        // Populates the list right away, without waiting for a state change or an addin event.
        ReloadTypes(Fragment);
    }

    protected override void OnDetachFragment()
    {
        base.OnDetachFragment();
        CrmAddinManager.LoadedAddinsChanged -= CrmAddinManagerOnLoadedAddinsChanged;
    }

    protected override void OnParentViewStateChanged(StateObject state)
    {
        // A null state, or a state without contact info, leaves the current list unchanged.
        if (state == null)
            return;
        if (!state.Items.TryGetValue("#CrmContactInfoModel", out var oState))
            return;
        var contactInfo = (CrmContactInfoModel)oState;
        // The contact's CanAddRecordTypes replaces the manager's full list for this reload.
        OnFragment(f => ReloadTypes(f, contactInfo.CanAddRecordTypes));
    }

    #region CrmAddinManager events

    private void CrmAddinManagerOnLoadedAddinsChanged(object sender, System.EventArgs e)
    {
        // An addin change reloads from the manager, replacing any list taken from contact info.
        OnFragment(f => ReloadTypes(f));
    }

    #endregion

    private void ReloadTypes(IAddressBookRecordTypeListFragment f, IEnumerable<CrmAddressBookRecordTypeModel> recordTypes = null)
    {
        if (_session.CheckFeature(ControlledFeature.ADD_RECORD))
        {
            // An explicit list overrides the manager's RecordTypes, and only types with CanCreate
            // set become view models, each activated with this presenter as owner.
            var vm = recordTypes ?? CrmAddinManager.RecordTypes;
            f.SupportedRecordTypes = vm
                                     .Where(w =>
                                     {
                                         return w.CanCreate;
                                     })
                                     .Select(s => new AddressBookRecordTypeViewModel(s, this).ActivateInline(this))
                                     .ToArray();
        }
        else
        {
            f.SupportedRecordTypes = Array.Empty<AddressBookRecordTypeViewModel>();
        }
    }

    /// <summary>
    /// Null when no fragment is attached.
    /// </summary>
    public IAddinImageProfileProvider AddinImageProfileProvider => Fragment?.AddinImageProfileProvider;
}
}
