/*
 * Runs the API add-in by building one fixed HTTP controller, a WebSocket event handler and a
 * virtual device, attaching them to the web server and add-in host in Load, and detaching them in
 * DropHost. Load always tears down first, then goes on only if the configuration's Enabled flag is
 * set. While loaded, host events that register an API address add extra controllers. Changes to
 * the add-in's own preference key are re-raised as AddinPreferencesChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;

namespace Addin.Api
{
    public abstract class BaseApiAddin : AddinBase
    {
        public const string AddinDescription = "API";

        private readonly IAddinHost _addinHost;
        private readonly IWebServerExtensibility _webServer;

        private const string HttpPrefix = "api"; // HTTP endpoint will be api/v1/*
        private const string WsSuffix = "/v1/events/*"; // WS endpoint will be prefix/v1/events/*

        private readonly string HttpPath;
        private readonly string WsPath;

        internal ApiDevice Device { get; }

        private readonly HashSet<ApiV1Controller> _dynamicControllers = new HashSet<ApiV1Controller>();

        private readonly ApiV1Controller _apiV1;
        private readonly ApiV1WebSocket _wsV1;

        public event EventHandler AddinPreferencesChanged;

        public BaseApiAddin(IAddinHost addinHost, IWebServerExtensibility webServer) : base("ApiAddin",
            AddinDescription)
        {
            _addinHost = addinHost;
            _webServer = webServer;

            HttpPath = UcEnvironment.PartnerApiAddress ?? HttpPrefix;
            WsPath = "/" + HttpPath + WsSuffix;
            _apiV1 = new ApiV1Controller(HttpPath, this, addinHost);
            _wsV1 = new ApiV1WebSocket(addinHost);

            Device = new ApiDevice(addinHost);
        }

        public override async Task Load(string cfg)
        {
            // Tearing down first lets Load run again without registering the controller, route or
            // device twice; removing an event handler that is not attached has no effect.
            await DropHost();

            if (!cfg.DeserializeFromJson<Configuration>().Enabled)
            {
                return;
            }

            await Device.Load(new DeviceLoadInfo
            {
                Id = "ApiDevice",
                DeviceName = "Virtual Api Device"
            });

            // Hook up
            _addinHost.Event += OnAddinHostEvent;

            _addinHost.AddDevice(Device);

            Analyst.Current.TrackEvent("Addin.Api", null);

            _webServer.RegisterController(_apiV1);
            _webServer.RegisterWebsocketRoute(WsPath, _wsV1);

            IXRIRIX.Common.Preferences.Preferences.Default.StringSet += DefaultOnStringSet;
        }

        private void OnAddinHostEvent(object sender, AddinHostEventEventArgs e)
        {
            if (e.Event is IXRIRIX.AddinHost.Models.RegisterApiAddressEventModel reg)
            {
                // Extra controllers are added only when there is no partner address and the host
                // is outside partner mode. Each new address gets its own controller, which is kept
                // in the set so DropHost can unregister it.
                if (!UcEnvironment.PartnerApiAddress.IsNullOrEmpty())
                {
                    return; // Nothing to do (exclusive)
                }

                if (UcEnvironment.IsPartnerMode)
                {
                    return; // Dynamic api's are co-exist only in Basic Mode
                }

                var controller = new ApiV1Controller(reg.ApiAddress, this, _addinHost);
                _webServer.RegisterController(controller);
                _dynamicControllers.Add(controller);
            }
        }

        private void DefaultOnStringSet(object sender, StringSetEventArgs e)
        {
            // The key belongs to Addin.Api.Preferences, so only changes to this add-in's stored
            // settings are reported.
            if (e.Key == Preferences.PreferencesKey)
            {
                AddinPreferencesChanged.Raise(this);
            }
        }

        public override Task Unload()
        {
            // Only Unload detaches the preference listener; DropHost leaves it attached.
            IXRIRIX.Common.Preferences.Preferences.Default.StringSet -= DefaultOnStringSet;
            return DropHost();
        }

        private async Task DropHost()
        {
            _addinHost.Event -= OnAddinHostEvent;

            await Device.Unload(notifyReady: false);
            _addinHost.RemoveDevice(Device);

            _webServer.UnregisterController(_apiV1);
            foreach (var controller in _dynamicControllers)
            {
                _webServer.UnregisterController(controller);
            }

            _webServer.UnregisterWebsocketRoute(WsPath);
        }

        /// <summary>
        /// Both SSL helpers pass the port to the current platform.
        /// </summary>
        public Task EnableSsl(int port, bool enable) => Platform.Current.EnableSsl(port, enable);
        public Task<bool> CheckSslEnabled(int port) => Platform.Current.IsSslEnabled(port);
    }
}
