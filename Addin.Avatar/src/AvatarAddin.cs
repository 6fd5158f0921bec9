/*
 * Connects a Gravatar device to the add-in host and keeps it matched to the owner's current email.
 * Load reads a JSON configuration and removes any existing device. When the configuration is
 * enabled, Load subscribes to host events and creates the device. On contact-status or profile
 * events, the device is rebuilt if none exists or if the owner's email has changed. UnloadDevice
 * always runs before LoadGravatar, so the shared _device field holds at most one device.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Addin.Avatar.Devices;
using Newtonsoft.Json;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace Addin.Avatar
{
    [AddinDescription(AddinId, Description = AddinDescription)]
    public class AvatarAddin : AddinBase
    {
        #region Constructors and Destructors

        private readonly IAddinHost _addinHost;

        public AvatarAddin(IAddinHost addinHost) : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
        }

        #endregion

        #region Implementation    

        /// <summary>
        /// Set by LoadGravatar and cleared by UnloadDevice; both Load and the background tasks
        /// started by the event handler read and replace it.
        /// </summary>
        private GravatarDevice _device;

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            if (e.Event.EventType == EventType.ContactStatusChanged || e.Event.EventType == EventType.ProfileChanged)
            {
                // The reload runs on a thread-pool task, so the host's event dispatch doesn't wait
                // for the device to unload and load.
                Task.Run(async () =>
                {
                    if (_device == null || _device != null && Email != null && _device.LoadInfo.Email != Email)
                    {
                        // UnloadDevice also unsubscribes this handler, so it is subscribed again
                        // here to keep seeing later contact or profile changes.
                        await UnloadDevice();
                        _addinHost.Event += AddinHostOnEvent;
                        await LoadGravatar();
                    }
                });
            }
        }

        public override async Task Load(string strCfg)
        {
            // A null or empty configuration leaves the current device and the event subscription
            // unchanged.
            if (strCfg.IsNullOrEmpty())
            {
                return;
            }

            var cfg = Configuration.Load(strCfg);

            // Unloading first means a disabled configuration removes the device, and an enabled
            // one doesn't subscribe the handler twice.
            await UnloadDevice();

            if (cfg.Enabled)
            {
                Analyst.Current.TrackEvent(Assembly.GetExecutingAssembly().GetName().Name, null);

                _addinHost.Event += AddinHostOnEvent;
                await LoadGravatar();
            }
        }

        private string Email
        {
            get
            {
                // Uses the internal contact's email, falling back to the external contact's when
                // the internal contact or its email is null.
                return _addinHost.OwnerContactInt?.Email ?? _addinHost.OwnerContactExt?.Email;
            }
        }                

        private async Task LoadGravatar()
        {
            _device = new GravatarDevice();
            // The email captured here is the one the event handler later compares against.
            await _device.Load(new DeviceLoadInfo { Id = "Gravatar", DeviceType = DeviceType.Gravatar, DeviceClass = DeviceClass.IMSystem, Email = Email });
            _addinHost.AddDevice(_device);
        }

        private async Task UnloadDevice()
        {
            _addinHost.Event -= AddinHostOnEvent;
            
            if (_device == null)
            {
                return;
            }

            _addinHost.RemoveDevice(_device);
            // If unloading throws, the error is logged instead of propagated, and the finally
            // block still clears _device so the next load starts fresh.
            try
            {
                await _device.Unload(false);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            finally
            {
                _device = null;
            }
        }

        public override Task Unload()
        {
            return UnloadDevice();
        }

        #endregion

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl(this);
        }

        #region Nested Classes

        [Serializable]
        public class Configuration
        {
            #region Properties

            public bool Enabled { get; set; }

            #endregion

            #region Public Methods and Operators

            public static Configuration Load(string str)
            {
                return JsonConvert.DeserializeObject<Configuration>(str);
            }

            public string Save()
            {
                return JsonConvert.SerializeObject(this);
            }

            #endregion
        }

        private const string AddinId = "AvatarAddin";
        private const string AddinDescription = "Gravatars and etc.";

        #endregion
    }
}
