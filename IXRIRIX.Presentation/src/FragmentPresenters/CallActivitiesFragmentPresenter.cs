/*
 * Raises CRM add-in actions for a call's contacts, either when the add-in manager asks for call
 * activities or when a dedup message arrives on the event bus. Both paths go through
 * DoRaiseCallActivities, which picks per-add-in actions for each contact and starts each on the
 * thread pool without awaiting it. A normal pass selects CreatePhoneActivity actions, and an
 * auto-popup pass selects a show or edit record action from the add-in's auto-pop option and the
 * call state. With tryDedup set, an add-in whose short action is marked multiple gets a dedup
 * message posted instead of an action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class CallActivitiesFragmentPresenter : FragmentPresenter<ICallActivitiesFragment>
    {
        private readonly ICrmAddinManager _crmAddinManager;
        private readonly IEventBusService _eventBusService;
        private readonly UcSession _session;

        public CallActivitiesFragmentPresenter(ICrmAddinManager crmAddinManager, IEventBusService eventBusService,
            UcSession session, IViewPresenter parent)
            : base(parent)
        {
            _crmAddinManager = crmAddinManager;
            _eventBusService = eventBusService;
            _session = session;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            _crmAddinManager.RaiseCallActivities += OnRaiseCallActivities;
            _eventBusService.EventPosted += OnEventPosted;
        }

        private void OnEventPosted(object sender, EventPostedEventArgs e)
        {
            Logger.Trace($"e: {e.VerboseDescription()}");

            switch (e.Message)
            {
                // Only dedup messages whose call is a MergedCallModel are handled; other messages
                // are ignored.
                case CrmDedupEventBusMessage m when m.Call is MergedCallModel c:
                {
                    _crmAddinManager.GetMergedCallContactInfo(c, out var caller, out var called, out var outbound,
                        m.AddinId);
                    var contacts = new List<CrmContactInfoModel>() {caller, called};
                    contacts.AddRange(outbound);
                    // Caller, called and outbound contacts are combined, and null entries are
                    // removed before both passes run.
                    var array = contacts.Where(w => w != null).ToArray();

                    // tryDedup is false on both passes, so neither posts another dedup message,
                    // and the auto-popup pass runs regardless of the first pass.
                    DoRaiseCallActivities(c, array, false);
                    DoRaiseCallActivities(c, array, false, true);

                    break;
                }
            }
        }

        private bool DoRaiseCallActivities(MergedCallModel call, CrmContactInfoModel[] contacts, bool tryDedup,
            bool isAutoPopup = false)
        {
            Logger.Trace(
                $"{nameof(call)}: {call.VerboseDescription()}, {nameof(contacts)}: {contacts.Length}, {nameof(tryDedup)}: {tryDedup}, {nameof(isAutoPopup)}: {isAutoPopup}");

            var hasDeduped = false;

            // Returns the actions to raise for one contact; a null contact yields none.
            CrmAddinActionModel[] F(CrmContactInfoModel c)
            {
                if (c is null) return Array.Empty<CrmAddinActionModel>();

                var number = c.CreatedFromNumber?.DialString;
                var email = c.CreatedFromEmail;
                var isLocal = call.IsLocal(number, email);

                // Collects the ids of add-ins that may act for this contact; internal contacts are
                // excluded unless the add-in allows activities on internal numbers.
                var actionIds = c.AddinActionsLong
                    .Where(w =>
                    {
                        if (isLocal && !w.Addin.EnableActivitiesOnInternalNumbers) return false;

                        if (isAutoPopup)
                        {
                            // && binds tighter than ||, so an add-in qualifies if it pops on
                            // Connected and the call can auto-pop in Ringing or Connected, or if
                            // it pops on Ringing and the call can auto-pop in Ringing.
                            return w.Addin.AutoPopOption ==
                                   CrmActivityAutoPopOption.Connected &&
                                   call.CanAutoPopup(CallState.Ringing | CallState.Connected)
                                   || w.Addin.AutoPopOption == CrmActivityAutoPopOption.Ringing &&
                                   call.CanAutoPopup(CallState.Ringing);
                        }

                        // retain backward compat
                        return w.Addin.CreateActivityOnCallEnd && call.CanRaiseCallActivties;
                    })
                    .Select(g => g.Addin.AddinId)
                    .ToSet();

                if (!actionIds.Any()) return Array.Empty<CrmAddinActionModel>();

                // Decompose yields one contact per key, and the keys are matched against the
                // selected add-in ids below.
                var d = c.Decompose();
                var o = new List<CrmAddinActionModel>();
                bool? pea = null;

                foreach (var kvp in d)
                {
                    if (!actionIds.Contains(kvp.Key)) continue;

                    var updatedContact = kvp.Value;
                    var shouldDedup =
                        updatedContact.AddinActionsShort.FirstOrDefault(w => w.IsMultiple);
                    // On a dedup pass, a short action marked IsMultiple posts a
                    // CrmActionEventBusMessage and no action is raised for this add-in; hasDeduped
                    // then tells OnRaiseCallActivities to skip the auto-popup pass.
                    if (shouldDedup != null && tryDedup)
                    {
                        Logger.Debug(
                            $"Need to dedup {updatedContact.VerboseDescription()} by user: {shouldDedup.VerboseDescription()}, the action won't be raised");

                        _eventBusService
                            .Post(new CrmActionEventBusMessage(shouldDedup, call));
                        hasDeduped = true;
                    }
                    else
                    {
                        var actionId = "CreatePhoneActivity";

                        if (isAutoPopup)
                        {
                            // The PreferEditAction setting is read from the configuration blob at
                            // most once per contact.
                            if (!pea.HasValue)
                            {
                                pea = _session.GetConfigurationBlob().Items
                                    .GetValueOrDefault("ConfigurationItems.PreferEditAction", null)
                                    .ToSafe<bool>();
                            }

                            o.AddRange(updatedContact.AddinActionsLong
                                .GroupBy(g => g.Addin.AddinId)
                                .Select(s =>
                                {
                                    // Example: with PreferEditAction true and both ShowRecord and
                                    // ShowRecordInEditMode in a group, the edit action is chosen;
                                    // with only ShowRecord present it is chosen either way; a
                                    // group with neither yields null and is filtered out.
                                    var show = s.FirstOrDefault(f => f.ActionId == "ShowRecord");
                                    var edit = s.FirstOrDefault(f => f.ActionId == "ShowRecordInEditMode");

                                    if (pea!.Value)
                                    {
                                        return edit ?? show;
                                    }

                                    return show ?? edit;
                                })
                                .Where(w => w != null));
                        }
                        else
                        {
                            o.AddRange(updatedContact.AddinActionsLong.Where(w => w.ActionId == actionId));
                        }
                    }
                }

                return o.ToArray();
            }

            var actions = new List<CrmAddinActionModel>();
            foreach (var c in contacts)
            {
                actions.AddRange(F(c));
            }

            foreach (var a in actions)
            {
                Logger.Debug($"Raising call action: {a.VerboseDescription()}");

                // The task is not awaited, so failures in DoAction are not observed here, and
                // actions may run in any order.
                Task.Run(() => _crmAddinManager.DoAction(a, call, false));
            }

            return hasDeduped;
        }

        private void OnRaiseCallActivities(object sender, RaiseCallActivitiesEventArgs e)
        {
            // The auto-popup pass runs only when the first pass posted no dedup message.
            if (!DoRaiseCallActivities(e.Call, e.Contacts, true))
                DoRaiseCallActivities(e.Call, e.Contacts, true, true);
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            _crmAddinManager.RaiseCallActivities -= OnRaiseCallActivities;
            _eventBusService.EventPosted -= OnEventPosted;
        }
    }
}
