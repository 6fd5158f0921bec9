/*
 * Registers a Gravatar device with the add-in host for the owner's e-mail address and keeps it in
 * step with that address. Load reads the configuration, drops any existing device and, when
 * enabled, subscribes to host events and creates a device. Owner-contact change events reload the
 * device off the event thread. The _device field is shared by every path, and each reload unloads
 * before loading, so the old device and subscription are replaced rather than added to.
 */
using System;
using System.Threading.Tasks;
using Addin.Avatar.Devices;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace Addin.Avatar
{
    public abstract class BaseAvatarAddin : AddinBase
    {
        public const string AddinId = "AvatarAddin";
        public const string AddinDescription = "Gravatars and etc.";
        private readonly IAddinHost _addinHost;
        private GravatarDevice _device;

        public BaseAvatarAddin(IAddinHost addinHost)
            : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
        }

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            if (e.Event.EventType == EventType.OwnerContactIntChanged ||
                e.Event.EventType == EventType.OwnerContactExtChanged)
            {
                Task.Run(async () =>
                {
                    // Reloads when there is no device yet, or when the current address is known
                    // and differs from the one the device was loaded with. A null address leaves
                    // an existing device in place.
                    if (_device == null ||
                        (_device != null && Email != null && _device.LoadInfo.Email != Email))
                    {
                        // UnloadDevice also unsubscribes this handler, so it is subscribed again
                        // afterwards to keep handling events.
                        await UnloadDevice();
                        _addinHost.Event += AddinHostOnEvent;
                        await LoadGravatar();
                    }
                });
            }
        }

        public override async Task Load(string strCfg)
        {
            // An empty configuration string returns at once and leaves any current device and
            // subscription untouched.
            if (strCfg.IsNullOrEmpty()) return;

            var cfg = Configuration.Load(strCfg);
            // Unloading first also removes the event subscription, so a second Load does not
            // subscribe the handler twice. When disabled, the add-in ends with no device.
            await UnloadDevice();
            if (cfg.Enabled)
            {
                Analyst.Current.TrackEvent("Addin.Avatar");
                _addinHost.Event += AddinHostOnEvent;
                await LoadGravatar();
            }
        }

        /// <summary>
        /// Prefers the internal owner contact: when it has an address, the external one is ignored.
        /// The result is null when neither contact has one.
        /// </summary>
        private string Email =>
            (_addinHost.OwnerContactInt?.Email ?? _addinHost.OwnerContactExt?.Email);

        private async Task LoadGravatar()
        {
            _device = new GravatarDevice();
            await _device.Load(new DeviceLoadInfo
            {
                Id = nameof(DeviceType.Gravatar),
                DeviceType = DeviceType.Gravatar,
                DeviceClass = DeviceClass.PeerProfile,
                Email = Email
            });
            // The device is handed to the host only after its Load has completed.
            _addinHost.AddDevice(_device);
        }

        private async Task UnloadDevice()
        {
            _addinHost.Event -= AddinHostOnEvent;
            if (_device == null) return;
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
                // Clearing the field in finally lets the next load start fresh even when Unload
                // throws, whose error is only logged.
                _device = null;
            }
        }

        public override Task Unload()
        {
            return UnloadDevice();
        }
    }
}
