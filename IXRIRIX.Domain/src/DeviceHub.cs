using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain
{
    // The session's devices seen as one device: its features span every device that is added.
    public sealed class DeviceHub : IDevice
    {
        private const string PreferredEndpointKey = "DeviceHub.PreferredDialingEndpoint";
        private readonly List<IDevice> _devices = new List<IDevice>();
        private readonly DeviceHubTelephonyFeature _telephony;
        private readonly DeviceHubPeerFeature _peer;
        private readonly DeviceHubProfileSettingsFeature _profileSettings;
        private DialingEndpoint _preferred;
        private bool _isReady;

        public DeviceHub()
        {
            _telephony = new DeviceHubTelephonyFeature(this);
            _peer = new DeviceHubPeerFeature(this);
            _profileSettings = new DeviceHubProfileSettingsFeature(this);
        }

        public event EventHandler<ReadyChangedEventArgs> ReadyChanged;
        public event EventHandler<ContactChangedEventArgs> OwnerContactIntChanged;
        public event EventHandler<ContactChangedEventArgs> OwnerContactExtChanged;
        public event EventHandler<KeepAliveEventArgs> KeepAlive;
        public event EventHandler<DeviceLoadedEventArgs> DeviceAdded;
        public event EventHandler<DeviceLoadedEventArgs> DeviceRemoved;
        public event EventHandler<DeviceLoadedEventArgs> DeviceLoaded;
        public event EventHandler<DeviceReadyChangedEventArgs> DeviceReadyChanged;
        public event EventHandler<DialingEndpointEventArgs> PreferredDeviceChanged;

        public string Id => nameof(DeviceHub);
        public bool IsLoaded => AllDevices.Any(a => a.IsLoaded);
        public bool IsVirtual => true;
        public DeviceLoadInfo LoadInfo => null;
        public DeviceType DeviceType => DeviceType.DeviceHub;
        public bool IsReady => _isReady;

        public IDevice[] AllDevices
        {
            get
            {
                lock (_devices) return _devices.ToArray();
            }
        }

        public IDevice[] LoadUnloadDevices => AllDevices;

        private IDevice PrimaryDevice => PreferredDialingEndpointOrDefault?.Parent.Device ?? AllDevices.FirstOrDefault(f => f.IsReady) ?? AllDevices.FirstOrDefault();

        public Area Area => AllDevices.Where(w => w.IsReady).Select(s => s.Area).FirstOrDefault(f => f != null) ?? PrimaryDevice?.Area ?? Area.UnknownArea;
        public Contact OwnerContactInt => PrimaryDevice?.OwnerContactInt ?? AllDevices.Select(s => s.OwnerContactInt).FirstOrDefault(f => f != null);
        public Contact OwnerContactExt => PrimaryDevice?.OwnerContactExt ?? AllDevices.Select(s => s.OwnerContactExt).FirstOrDefault(f => f != null);

        public DialingEndpoint[] AllDialingEndpoints => AllDevices.Select(s => s.TelephonyFeature()).Where(w => w?.DialingEndpoints != null).SelectMany(s => s.DialingEndpoints).ToArray();

        // The endpoint the user picked while it is still there, else the primary endpoint of a ready device.
        public DialingEndpoint PreferredDialingEndpointOrDefault
        {
            get
            {
                var all = AllDialingEndpoints;
                if (_preferred != null && all.Contains(_preferred)) return _preferred;
                var saved = Preferences.Default?.GetStringOrDefault((PreferencesKey)PreferredEndpointKey);
                return all.FirstOrDefault(f => saved != null && DialingEndpointModel.CalcUniqueId(f) == saved)
                       ?? all.Where(w => w.Parent.Device.IsReady).OrderByDescending(o => o.IsPrimary).ThenBy(o => o.Ordinal).FirstOrDefault()
                       ?? all.FirstOrDefault();
            }
        }

        public async Task UpdatePreferedDialingEndpoint(DialingEndpoint endpoint)
        {
            _preferred = endpoint;
            if (endpoint != null)
            {
                Preferences.Default?.SetString((PreferencesKey)PreferredEndpointKey, DialingEndpointModel.CalcUniqueId(endpoint));
                await endpoint.Parent.SetPreferredEndpoint(endpoint);
            }
            PreferredDeviceChanged?.Invoke(this, new DialingEndpointEventArgs(endpoint));
        }

        public IFeature GetFeature(FeatureType type)
        {
            switch (type)
            {
                case FeatureType.Telephony:
                    return _telephony;
                case FeatureType.Peer:
                    return _peer;
                case FeatureType.ProfileSettings:
                    return _profileSettings;
                default:
                    return null;
            }
        }

        public void AddDevice(IDevice device)
        {
            lock (_devices)
            {
                if (_devices.Contains(device)) return;
                _devices.Add(device);
            }
            device.ReadyChanged += DeviceOnReadyChanged;
            device.OwnerContactIntChanged += DeviceOnOwnerContactIntChanged;
            device.OwnerContactExtChanged += DeviceOnOwnerContactExtChanged;
            device.KeepAlive += DeviceOnKeepAlive;
            _telephony.Attach(device.TelephonyFeature());
            _peer.Attach(device.PeerFeature());
            DeviceAdded?.Invoke(this, new DeviceLoadedEventArgs(device));
            UpdateReady();
        }

        public void RemoveDevice(IDevice device)
        {
            lock (_devices)
            {
                if (!_devices.Remove(device)) return;
            }
            device.ReadyChanged -= DeviceOnReadyChanged;
            device.OwnerContactIntChanged -= DeviceOnOwnerContactIntChanged;
            device.OwnerContactExtChanged -= DeviceOnOwnerContactExtChanged;
            device.KeepAlive -= DeviceOnKeepAlive;
            _telephony.Detach(device.TelephonyFeature());
            _peer.Detach(device.PeerFeature());
            DeviceRemoved?.Invoke(this, new DeviceLoadedEventArgs(device));
            UpdateReady();
        }

        // Adds the device and loads it; a device that fails to load stays in the hub, not ready.
        public async Task LoadDevice(IDevice device, DeviceLoadInfo loadInfo)
        {
            AddDevice(device);
            await device.Load(loadInfo);
            DeviceLoaded?.Invoke(this, new DeviceLoadedEventArgs(device));
        }

        public async Task UnloadDevices(bool reset = false)
        {
            foreach (var device in AllDevices)
            {
                try
                {
                    if (device.IsLoaded) await device.Unload(reset);
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
                RemoveDevice(device);
                (device as IDisposable)?.Dispose();
            }
        }

        public Task Load(DeviceLoadInfo loadInfo) => Task.CompletedTask;

        public Task Unload(bool reset = false) => UnloadDevices(reset);

        public Contact CreateContact(ContactInfo contactInfo) => (PrimaryDevice ?? throw new InvalidOperationException("No device")).CreateContact(contactInfo);

        private void DeviceOnReadyChanged(object sender, ReadyChangedEventArgs e)
        {
            DeviceReadyChanged?.Invoke(this, new DeviceReadyChangedEventArgs((IDevice)sender, e.IsReady));
            UpdateReady();
        }

        private void UpdateReady()
        {
            var ready = AllDevices.Any(a => a.IsReady);
            if (ready == _isReady) return;
            _isReady = ready;
            ReadyChanged?.Invoke(this, new ReadyChangedEventArgs { IsReady = ready });
        }

        private void DeviceOnOwnerContactIntChanged(object sender, ContactChangedEventArgs e) => OwnerContactIntChanged?.Invoke(sender, e);

        private void DeviceOnOwnerContactExtChanged(object sender, ContactChangedEventArgs e) => OwnerContactExtChanged?.Invoke(sender, e);

        private void DeviceOnKeepAlive(object sender, KeepAliveEventArgs e) => KeepAlive?.Invoke(sender, e);
    }
}
