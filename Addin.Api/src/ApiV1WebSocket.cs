/*
 * Forwards add-in host events to WebSocket clients and vets clients as they connect. The
 * constructor subscribes OnApiEvent to the host's Event, so each host event is serialized with the
 * shared JSON settings and raised through Send for the event's recipient id. HandleClientConnected
 * checks the connecting path and then tells the host about the new context. Incoming messages are
 * ignored.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Preferences;

namespace Addin.Api
{
    public class ApiV1WebSocket : IWebSocketHandler
    {
        private readonly IAddinHost _addinHost;
        public ApiV1WebSocket(IAddinHost api)
        {
            _addinHost = api;
            _addinHost.Event += OnApiEvent;
        }

        private void OnApiEvent(object sender, AddinHostEventEventArgs e)
        {
            if (!_addinHost.CheckFeature(ControlledFeature.Api))
            {
                return;
            }

            if (IgnoreList.Contains(e.Event.EventType))
            {
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(e.Event.SerializeToJson(Shared.SerializerSettings));
            // With no Send subscriber the serialized bytes are dropped.
            Send?.Invoke(this, new PreparedWsResponse(e.RecipientId, bytes));
        }

        private static readonly EventType[] IgnoreList =
        {
            EventType.CallHistoryChanged
        };

        public Task HandleClientConnected(PreparedWsRequest preparedWsRequest)
        {
            // The last path segment serves as both application id and login token, so
            // "/api/v1/events/abc" gives "abc"; a null path gives an empty string.
            var loginToken = preparedWsRequest.Path?.Split('/').LastOrDefault() ?? string.Empty;

            if (Branding.Addin.ApiRequireApplicationId.Value)
            {
                if (!Guid.TryParse(loginToken, out var appId))
                {
                    throw new Exception("ApplicationId header is missing/invalid");
                }

                // Registration passes if the GUID is a key in the stored applications, whatever
                // its Enabled flag, or if the raw segment is in the whitelist, compared
                // case-insensitively.
                if (!Preferences.Load().Applications.ContainsKey(appId) &&
                    !Branding.Addin.ApiWhitelist.Value.Contains(loginToken, StringComparer.OrdinalIgnoreCase))
                {
                    throw new Exception("Application is not registered");
                }
            }

            if (Branding.Addin.ApiRequireLoginBoolean.Value)
            {
                if (loginToken.IsNullOrEmpty() || !Shared.TokenKeeper.Check(loginToken))
                {
                    throw new Exception("Token is invalid");
                }
            }

            _addinHost.HandleNewClient(preparedWsRequest.ContextId);
            return Task.CompletedTask;
        }

        public Task HandleMessage(PreparedWsRequest preparedWsRequest)
        {
            // doesn't need to do anything
            return Task.CompletedTask;
        }

        public event EventHandler<PreparedWsResponse> Send;
    }
}
