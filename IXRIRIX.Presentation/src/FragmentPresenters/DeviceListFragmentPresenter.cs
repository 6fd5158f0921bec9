/*
 * Keeps a fragment's device list and dialing endpoint list in step with the session's device hub
 * and configuration, and passes the user's endpoint choice back to the hub. Attaching hands both
 * collections to the fragment, activates the existing endpoint view models, reloads, and then
 * subscribes to hub, session and manager events. Detaching undoes these subscriptions and
 * deactivates the view models. Hub, manager and configuration events lead to ReloadDevices, which
 * rebuilds the devices, synchronizes the endpoints and schedules a delayed reselection of the
 * preferred endpoint. While a user's pick is being applied, the configuration and preferred-device
 * handlers are unhooked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Presentation.ViewModels;
using System.ComponentModel;
using System.Transactions;
using IXRIRIX.Common;
using IXRIRIX.Common.Device.Features.Telephony;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using static IXRIRIX.Common.Presentation.ViewModelWithLifecycle;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using Environment = System.Environment;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class DeviceListFragmentPresenter :
        FragmentPresenter<IDeviceListFragment>,
        IOwner,
        IDisposable
    {
        private readonly UcSession _session;
        private readonly IDeviceHubManager _deviceHubManager;
        private readonly DeviceHub _deviceHub;
        /// <summary>
        /// Both the keyed device-added action and the delayed preferred-endpoint selection go
        /// through this scheduler, and Dispose releases it.
        /// </summary>
        private readonly Scheduler _scheduler = Scheduler.FromCurrentContext();
        private readonly ObservableCollectionEx<DeviceViewModel> _devices = new ObservableCollectionEx<DeviceViewModel>();

        /// <summary>
        /// Endpoint view models stay ordered by their Ordinal property in ascending order, and
        /// ReloadDevices only synchronizes into this collection, so the order holds across reloads.
        /// </summary>
        private readonly SortedObservableCollectionEx<DialingEndpointViewModel> _endpoints =
            new SortedObservableCollectionEx<DialingEndpointViewModel>("Ordinal", ListSortDirection.Ascending);

        public DeviceListFragmentPresenter(UcSession session, IDeviceHubManager deviceHubManager, IViewPresenter parent)
            : base(parent)
        {
            _session = session;
            _deviceHubManager = deviceHubManager;
            _deviceHub = session.DeviceHub;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            // This mirrors the Activate and ActivateInline calls made while attached, but the
            // collections are not cleared, so a later attach reuses the same endpoint view models.
            _endpoints.ForEach(f => f.Deactivate(this));
            _devices.ForEach(f => f.Deactivate(this));

            _session.DeviceHub.PreferredDeviceChanged -= DeviceHubOnPreferredDeviceChanged;
            _session.DeviceHub.DeviceReadyChanged -= DeviceHubOnDeviceReadyChanged;
            _session.DeviceHub.DeviceAdded -= DeviceHubOnDeviceAdded;
            // DeviceRemoved shares the DeviceAdded handler, matching the subscription in
            // OnAttachFragment.
            _session.DeviceHub.DeviceRemoved -= DeviceHubOnDeviceAdded;
            _session.ConfigurationUpdated -= SessionOnConfigurationUpdated;
            _deviceHubManager.DevicesLoaded -= DeviceHubManagerOnDevicesLoaded;

            Fragment.PreferredDialingEndpointChanged -= FragmentOnSelectedDeviceChanged;
        }

        private void DeviceHubOnDeviceAdded(object sender, DeviceLoadedEventArgs e)
        {
            // Both an add and a removal schedule the same keyed action, which reloads through
            // OnFragment one second later.
            _scheduler.ScheduleAction("DeviceAdded", TimeSpan.FromSeconds(1), () =>
            {
                OnFragment(ReloadDevices);
            });
        }

        private void DeviceHubOnDeviceReadyChanged(object sender, DeviceReadyChangedEventArgs e)
        {
            OnFragment(fr =>
            {
                // Only the matching view model's IsReady changes; a device not yet in the list is
                // skipped, and it gets its state on the next reload, which reads IsDeviceReady.
                var deviceViewModel = fr.Devices.FirstOrDefault(f => f.DeviceId == e.Device.Id);
                if (deviceViewModel != null) deviceViewModel.IsReady = e.IsReady;
            });
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            Fragment.Devices = _devices;
            Fragment.DialingEndpoints = _endpoints;
            Fragment.PreferredDialingEndpointChanged += FragmentOnSelectedDeviceChanged;

            // Endpoints deactivated on detach are activated again, as the reload only renames them.
            _endpoints.ForEach(f => f.Activate(this));
            // The reload runs before the hub events are subscribed, so the first list comes from
            // the manager's current state.
            ReloadDevices(Fragment);

            _session.DeviceHub.DeviceAdded += DeviceHubOnDeviceAdded;
            _session.DeviceHub.DeviceRemoved += DeviceHubOnDeviceAdded;
            _session.DeviceHub.PreferredDeviceChanged += DeviceHubOnPreferredDeviceChanged;
            _session.DeviceHub.DeviceReadyChanged += DeviceHubOnDeviceReadyChanged;
            _session.ConfigurationUpdated += SessionOnConfigurationUpdated;
            _deviceHubManager.DevicesLoaded += DeviceHubManagerOnDevicesLoaded;
        }

        private void SessionOnConfigurationUpdated(object sender, System.EventArgs e)
        {
            OnFragment(ReloadDevices);
        }

        private void DeviceHubManagerOnDevicesLoaded(object sender, System.EventArgs e)
        {
            OnFragment(ReloadDevices);
        }

        private void ScheduleSetPreferredDevice()
        {
            _scheduler.ScheduleAction(TimeSpan.FromMilliseconds(200), () =>
            {
                OnFragment(fr =>
                {
                    // The fragment's change event is unhooked while the id is set from code, so
                    // that if setting PreferredDialingEndpointId raises it, the hub's own choice
                    // is not sent back to the hub as a user pick.
                    Fragment.PreferredDialingEndpointChanged -= FragmentOnSelectedDeviceChanged;

                    var pref = _deviceHub.PreferredDialingEndpointOrDefault;
                    // An endpoint matches only when both its endpoint id and its device id equal
                    // those of the hub's preferred endpoint.
                    var vm = _endpoints.FirstOrDefault(f =>
                        f.DialingEndpoint.Id == pref?.Id && f.DialingEndpoint.DeviceId == pref?.Parent.Device.Id);

                    if (vm != null)
                    {
                        Logger.Debug($"Setting preferred device: {vm.Name} ({vm.Id}, {vm.DialingEndpoint.DeviceId})");
                        Fragment.PreferredDialingEndpointId = vm.Id;
                    }
                    else
                    {
                        Logger.Warning(
                            $"Setting preferred device by default failed: {pref?.Id} ({pref?.Name})");
                    }

                    Fragment.PreferredDialingEndpointChanged += FragmentOnSelectedDeviceChanged;
                });
            });
        }

        /// <summary>
        /// Rebuilds the device view models from scratch but synchronizes the endpoints in place,
        /// keyed by UniqueId, so surviving endpoint view models keep their identity and only have
        /// their names refreshed.
        /// </summary>
        private void ReloadDevices(IDeviceListFragment fr)
        {
            var deviceModels = _deviceHubManager.AllLoadedTelephonyDevices;
            // Old device view models are deactivated before Clear so that none stays activated
            // against this owner.
            _devices.ForEach(f => f.Deactivate(this));
            _devices.Clear();
            _devices.AddRange(deviceModels.Select(s => new DeviceViewModel(s)
            {
                IsReady = _deviceHubManager.IsDeviceReady(s.Id)
            }.ActivateInline(this)));

            var cfg = _session.GetConfigurationBlob();
            // A device with a null or empty endpoint list still yields one endpoint, built from
            // the device itself, so it can still be picked; endpoints whose UniqueId is in the
            // configuration's DisabledEndpoints are then dropped.
            var q = deviceModels
                .SelectMany(s =>
                {
                    if (s.DialingEndpoints != null && s.DialingEndpoints.Any()) return s.DialingEndpoints;
                    return new[] {new DialingEndpointModel(s, null)};
                })
                .Where(w => !cfg.DisabledEndpoints.Contains(w.UniqueId));

            // View model Id is matched against model UniqueId. New models get an activated view
            // model, and matched ones are renamed; both take their name from EndpointsNames,
            // falling back to the model's own Name, so a configured name overrides it. The
            // deactivate callback is passed for view models that drop out.
            _endpoints.Synchronize2(q, vm => vm.Id, model => model.UniqueId,
                s => new DialingEndpointViewModel(s)
                {
                    Name = cfg.EndpointsNames.GetValueOrDefault(s.UniqueId, s.Name),
                    Enabled = true
                }.ActivateInline(this), true,
                vm => vm.Deactivate(this), (vm, m) =>
                {
                    vm.Name = cfg.EndpointsNames.GetValueOrDefault(m.UniqueId, m.Name);
                });

            // Reselection follows every reload because the synchronized list may only now contain
            // the hub's preferred endpoint.
            ScheduleSetPreferredDevice();
        }

        private void DeviceHubOnPreferredDeviceChanged(object sender, DialingEndpointEventArgs e)
        {
            ScheduleSetPreferredDevice();
        }

        /// <summary>
        /// The event id is resolved first to a view model and then to the hub's own endpoint object
        /// by endpoint id and device id, and that object is made preferred. If either lookup fails,
        /// a UserFriendlyException is thrown, and that or any other exception is handed to
        /// InvokeCompleted.
        /// </summary>
        private async void FragmentOnSelectedDeviceChanged(object sender, GenericIdEventArgs e)
        {
            Logger.Trace();
            Exception exception = null;

            try
            {
                // Unhooked before the update so that the preferred-device change and any
                // configuration update it causes do not reload or reselect while the pick is in
                // progress; the finally block re-subscribes on every path, including the early
                // return.
                _session.ConfigurationUpdated -= SessionOnConfigurationUpdated;
                _session.DeviceHub.PreferredDeviceChanged -= DeviceHubOnPreferredDeviceChanged;

                // After ConfigureAwait(false) the rest of the method need not run on the original
                // context, and completion is reported through OnFragment rather than directly.
                if (!await e.InvokeStarting().ConfigureAwait(false)) return;

                var ep = _endpoints.FirstOrDefault(f => f.Id == e.Id)?.DialingEndpoint;
                if (ep == null) throw new UserFriendlyException("Endpoint not found");

                var res = _deviceHub.AllDialingEndpoints.FirstOrDefault(f =>
                    f.Id == ep.Id && f.Parent.Device.Id == ep.DeviceId);
                if (res == null) throw new UserFriendlyException("Endpoint not found");

                Logger.Debug($"User picks the endpoint: {ep.Id}, {ep.Name} ({res.Id}, {res.Name}) ({e.Id})");
                await _deviceHub.UpdatePreferedDialingEndpoint(res);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                _session.DeviceHub.PreferredDeviceChanged += DeviceHubOnPreferredDeviceChanged;
                _session.ConfigurationUpdated += SessionOnConfigurationUpdated;
                // Completion gets the caught exception or null; a declined start also completes,
                // with null.
                OnFragment(f => e.InvokeCompleted(exception));
            }
        }

        /// <summary>
        /// Only the scheduler is released here; event subscriptions are removed in
        /// OnDetachFragment.
        /// </summary>
        public void Dispose()
        {
            _scheduler?.Dispose();
        }
    }
}
