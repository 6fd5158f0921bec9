/*
 * Runs configured event rules, where each configuration item pairs a trigger with an action and
 * every host event is matched against every item. Load parses the configuration, adds per-call
 * buttons for button triggers, creates a queue and a single worker, and only then subscribes to
 * host events. The event handler only enqueues, so all matching and action execution happen in
 * arrival order on that one worker. Unload unsubscribes, closes the queue and waits for the
 * worker, which stops any sounds its actions left playing. The lazily created HTTP client is
 * shared by web-service actions and released by Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Addin.Events.Actions;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Events;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Domain.Models;

namespace Addin.Events
{
    [AddinDescription("EventsAddin", Description = AddinDescription)]
    public abstract class BaseEventsAddin : AddinBase, IDisposable
    {
        protected const string AddinDescription = "Events";

        /// <summary>
        /// Both stay null when Load returns early, which is why Unload and the event handler use
        /// null checks.
        /// </summary>
        private RunningTask _task;
        private BlockingCollection<EventModel> _events;

        /// <summary>
        /// Exposed so ActionExecuter can read host state for placeholders and play or stop sounds.
        /// </summary>
        public IAddinHost AddinHost { get; }

        public BaseEventsAddin(IAddinHost addinHost)
            : base("EventsAddin", AddinDescription)
        {
            AddinHost = addinHost;
        }

        /// <summary>
        /// Runs at the start of every Load, before the configuration is checked, so buttons from an
        /// earlier configuration are removed even when the new one is empty.
        /// </summary>
        private void ClearCustomCallActions()
        {
            foreach (var item in AddinHost.GetCustomCallActions().Where(w => ButtonTrigger.IsButtonTriggerAction(w.ActionId)))
            {
                AddinHost.RemoveCustomCallAction(item.ActionId);
            }
        }

        /// <summary>
        /// Adds one button per button trigger for each call present now, keyed by trigger id and
        /// call id. Calls that appear later get their buttons when a calls-changed event reaches
        /// the worker.
        /// </summary>
        private void InstallCustomCallActions(List<Configuration.Item> items)
        {
            var calls = AddinHost.Calls;
            foreach (var item in items)
            {
                if (item.Trigger is ButtonTrigger t)
                {
                    foreach (var c in calls)
                    {
                        AddinHost.UpdateCustomCallAction(new CustomCallActionModel(t.Id, c.Id) { Label = t.Label, Icon = t.Icon });
                    }
                }
            }
        }

        public override Task Load(string cfg)
        {
            Logger.Trace($"cfg: {cfg}");
            ClearCustomCallActions();
            if (cfg.IsNullOrEmpty())
            {
                return Task.CompletedTask;
            }

            var config = Configuration.Load(cfg);
            // A configuration without items leaves the addin idle, with no queue, no worker and no
            // event subscription.
            if (!config.Items.Any())
            {
                return Task.CompletedTask;
            }

            Analyst.Current.TrackEvent("Addin.Events");
            InstallCustomCallActions(config.Items);

            // The FIFO queue keeps events in arrival order, and the worker below is its only
            // consumer.
            _events = new BlockingCollection<EventModel>(new ConcurrentQueue<EventModel>());
            _task = RunningTask.Start(token =>
            {
                // Holds one set per trigger id, created on first use and passed again on each
                // later event for that trigger. Whatever EventProcessor records in it therefore
                // lasts for the worker's lifetime.
                var eventTriggerColumns = new Dictionary<string, HashSet<string>>();

                // Maps a trigger id to the handle of the sound its last action left playing. A
                // later sound action for that trigger can then stop it, and the worker can stop
                // them all on exit.
                var calls = new Dictionary<string, string>();
                // Blocks while the queue is empty. The loop ends once Unload has called
                // CompleteAdding and the remaining events are processed.
                foreach (var evt in _events.GetConsumingEnumerable())
                {
                    Logger.Debug($"New event: {evt.EventType}");
                    // Each event is checked against every item. One event can yield several action
                    // objects for an item, and each runs the item's action once.
                    foreach (var item in config.Items)
                    {
                        var actions = new List<CalculatedActionObject>();
                        switch (evt)
                        {
                            case DndChangedEventModel dndChanged:
                                // Device triggers are evaluated against the host's current hook
                                // and DND state, not the event payload, so both event kinds share
                                // the same check.
                                if (item.Trigger is DeviceTrigger deviceTrigger && EventProcessor.ProcessDeviceTrigger(deviceTrigger, AddinHost.HookState, AddinHost.IsDnd))
                                {
                                    actions.Add(CalculatedActionObject.Empty());
                                }
                                break;

                            case HookStateChangedEventModel hookStateChanged:
                                if (item.Trigger is DeviceTrigger deviceTrigger2 && EventProcessor.ProcessDeviceTrigger(deviceTrigger2, AddinHost.HookState, AddinHost.IsDnd))
                                {
                                    actions.Add(CalculatedActionObject.Empty());
                                }
                                break;

                            case CrmLookupEventModel crmLookup:
                            {
                                if (item.Trigger is not ContactTrigger contactTrigger)
                                {
                                    break;
                                }

                                // A failed match runs nothing. On success, crmAddin names the one
                                // CRM addin whose result to use, or is null to report every CRM
                                // addin.
                                if (!EventProcessor.ProcessContactTrigger(contactTrigger, crmLookup, eventTriggerColumns.GetOrAdd(item.Trigger.Id, () => new HashSet<string>()), out var crmAddin))
                                {
                                    break;
                                }

                                // The contact comes only from the first record and only if it
                                // converts. The entry count is 0 when no result is given.
                                CalculatedActionObject createCalculatedAction(CrmAddinModel addin, CrmAddinSearchResultModel or = null)
                                {
                                    ContactModel contact = null;
                                    or?.Records.FirstOrDefault()?.TryCreateContact(out contact);

                                    return new CalculatedActionObject
                                    {
                                        Call = crmLookup.Payload.Call,
                                        Contact = contact,
                                        Crm = new CalculatedActionObject.CrmObject
                                        {
                                            EntriesFound = or?.Records.Length ?? 0,
                                            AddinName = addin.Name,
                                            SearchNumber = crmLookup.Payload.Number.Tel,
                                        },
                                    };
                                }

                                if (crmAddin != null)
                                {
                                    // First requires the lookup to hold a result from that addin.
                                    var or = crmLookup.Payload.Result.OriginalResults.First(f => f.AddinId == crmAddin.AddinId);
                                    actions.Add(createCalculatedAction(or.Addin, or));
                                    break;
                                }

                                // Addins that returned a result are removed below, and the rest
                                // still yield an action with no contact and 0 entries. With addins
                                // A, B and C and results from A and C, actions run for A, C and
                                // then B.
                                var remainingAddins = AddinHost.CrmAddins.ToDictionary(d => d.AddinId);
                                foreach (var or in crmLookup.Payload.Result.OriginalResults)
                                {
                                    actions.Add(createCalculatedAction(or.Addin, or));
                                    remainingAddins.Remove(or.AddinId);
                                }

                                foreach (var addin in remainingAddins.Values)
                                {
                                    actions.Add(createCalculatedAction(addin));
                                }

                                break;
                            }

                            case CustomCallActionEventModel customCallActionEvent:
                            {
                                // The action runs only if the merged call still exists and the
                                // pressed action id equals this item's trigger id.
                                var c = AddinHost.Calls.FirstOrDefault(f => f.Id == customCallActionEvent.Payload.MergedCallId);
                                if (c != null && customCallActionEvent.Payload.ActionId == item.Trigger.Id)
                                {
                                    actions.Add(new CalculatedActionObject { Call = c });
                                }
                                break;
                            }

                            case CallsChangedEventModel callChangedEvent:
                            {
                                var calls1 = callChangedEvent.Payload.Calls.ToArray();
                                if (item.Trigger is CallTrigger callTrigger)
                                {
                                    // Only the first matching call produces an action, even when
                                    // several calls match in one event.
                                    var callList = EventProcessor.ProcessCallTrigger(callTrigger, calls1, eventTriggerColumns.GetOrAdd(item.Trigger.Id, () => new HashSet<string>()));
                                    if (callList.Any())
                                    {
                                        actions.Add(new CalculatedActionObject
                                        {
                                            Call = callList.First()
                                        });
                                    }
                                }
                                else if (item.Trigger is ButtonTrigger buttonTrigger)
                                {
                                    // Updating the button for every call in the event also gives
                                    // newly appeared calls the button.
                                    foreach (var c in calls1)
                                    {
                                        AddinHost.UpdateCustomCallAction(new CustomCallActionModel(buttonTrigger.Id, c.Id) { Label = buttonTrigger.Label, Icon = buttonTrigger.Icon });
                                    }
                                }

                                break;
                            }
                        }

                        foreach (var action in actions)
                        {
                            // sound is the handle before the action runs and upd the handle it may
                            // be replaced with. Keeping both lets the error path stop the earlier
                            // sound.
                            var sound = calls.GetValueOrDefault(item.Trigger.Id);
                            var upd = sound;
                            try
                            {
                                Logger.Debug($"Executing {item.Action.ActionType}");
                                ActionExecuter.Execute(item.Action, this, action, ref upd);
                            }
                            catch (Exception ex)
                            {
                                Logger.Exception(ex);
                                // When the action threw, the trigger's earlier sound is stopped
                                // and its handle dropped.
                                if (sound != null)
                                {
                                    AddinHost.StopSound(sound);
                                    upd = null;
                                    sound = null;
                                }
                            }
                            finally
                            {
                                // The handle is stored even after a failure, so the dictionary
                                // holds this trigger's latest handle.
                                calls[item.Trigger.Id] = upd;
                            }
                        }
                    }
                }

                // Reached once the queue is closed and drained. Each remaining sound is stopped,
                // and errors are ignored so one failure does not leave the others playing.
                foreach (var call in calls.Values)
                {
                    try
                    {
                        AddinHost.StopSound(call);
                    }
                    // ReSharper disable once EmptyGeneralCatchClause
                    catch
                    { }
                }

                return Task.CompletedTask;
            });

            // Subscribing only after the queue and worker exist means no event is queued without a
            // consumer.
            AddinHost.Event += AddinHostOnEvent;

            return Task.CompletedTask;
        }

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // _events is null when Load found nothing to run, and events are then ignored.
                _events?.Add(e.Event);
            }
            catch (InvalidOperationException)
            {
                // Raised before Unload unsubscribed and arriving after CompleteAdding: dropped.
            }
        }

        public override Task Unload()
        {
            // Unsubscribe first, so no new event is added after CompleteAdding.
            AddinHost.Event -= AddinHostOnEvent;
            _events?.CompleteAdding();
            // Without a worker there is nothing to wait for, so a completed task is returned.
            return _task?.CancelAndWait(true) ?? Task.CompletedTask;
        }

        public void Dispose()
        {
            // Checking IsValueCreated avoids creating a client just to dispose it.
            if (HttpClient.IsValueCreated)
            {
                HttpClient.Value.Dispose();
            }
        }

        /// <summary>
        /// Created on first use by a web-service action. Lazy's default thread-safe mode gives
        /// concurrent pool-thread callers the same instance.
        /// </summary>
        internal Lazy<System.Net.Http.HttpClient> HttpClient { get; } = new(() => HttpClientFactory.Default.CreateHttpClient());
    }
}
