using System;
using System.Threading.Tasks;
using Device.Graph;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Graph;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace Addin.Graph
{
    // Teams through Microsoft Graph for the user: a Teams device for calls and/or presence, and "In a call" published while off hook.
    public abstract class BaseGraphAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;
        private readonly IKeyValueStorageFactory _keyValueStorageFactory;
        private GraphDevice _device;
        private Configuration _cfg;

        protected BaseGraphAddin(IAddinHost addinHost, IKeyValueStorageFactory keyValueStorageFactory) : base("GraphAddin", "Addin for Teams (Graph)")
        {
            _addinHost = addinHost;
            _keyValueStorageFactory = keyValueStorageFactory;
        }

        public override async Task Load(string cfg)
        {
            await Unload();
            _cfg = cfg.IsNullOrEmpty() ? new Configuration() : Configuration.Load(cfg);
            if (!_cfg.AllowCalls && !_cfg.FetchAvailability && !_cfg.PublishOnACall)
                return;

            Analyst.Current.TrackEvent("Addin.Graph");
            var profile = _addinHost.UserProfile;
            _device = new GraphDevice(_keyValueStorageFactory, null, _cfg.FetchAvailability, _cfg.AllowCalls, false);
            await _device.Load(new DeviceLoadInfo
            {
                Id = Id,
                DeviceType = DeviceType.Teams,
                Username = profile?.Email ?? _addinHost.LoginCredentials?.Username,
                ExternalTel = profile?.ExternalTel,
                OwnerName = profile?.Name,
            });
            _addinHost.AddDevice(_device);
            if (_cfg.PublishOnACall)
                _addinHost.Event += AddinHostOnEvent;
        }

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            if (e.Event is HookStateChangedEventModel hook)
                _device?.UpdateHookState(hook.HookState);
        }

        public override async Task Unload()
        {
            _addinHost.Event -= AddinHostOnEvent;
            if (_device == null)
                return;
            _addinHost.RemoveDevice(_device);
            try
            {
                await _device.Unload(false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            finally
            {
                _device.Dispose();
                _device = null;
            }
        }
    }
}
