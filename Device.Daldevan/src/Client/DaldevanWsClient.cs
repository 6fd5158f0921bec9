/*
 * Opens a WebSocket connection to the service, authenticating with request headers. Each received
 * text message goes to an optional raw callback and, when a handler is set, to OnCallEvent as a
 * parsed CallDto. Reconnection is off, and a flag set by the disconnection event makes IsConnected
 * report false from then on. Errors while handling a message are logged, and later messages are
 * still processed.
 */
using System;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Device.Daldevan.Client.WsDto;
using Newtonsoft.Json;
using IXRIRIX.Common.Logging;
using Websocket.Client;

namespace Device.Daldevan.Client
{
    public class DaldevanWsClient : IDisposable
    {
        private readonly WebsocketClient _webSocket;
        private bool _disconnectionHappened;

        public DaldevanWsClient(string accessToken, string domain, string url, Action<string> onMessage = null)
        {
            Url = url;
            Domain = domain;

            // The factory runs for each connection attempt, putting the access token and domain
            // into the request headers.
            _webSocket = new WebsocketClient(new Uri(url),
                () =>
                {
                    var c = new ClientWebSocket();
                    c.Options.SetRequestHeader("Authorization", accessToken);
                    c.Options.SetRequestHeader("x-domain", domain);
                    return c;
                })
            {
                IsReconnectionEnabled = false
            };

            // Nothing resets this flag, so after one disconnection IsConnected stays false for
            // this instance.
            _webSocket.DisconnectionHappened.Subscribe(s => { _disconnectionHappened = true; });

            _webSocket.MessageReceived

                .Subscribe(message =>
                {
                    try
                    {
                        onMessage?.Invoke(message.Text);

                        // The JSON is parsed only when a handler is set; OnCallEvent is read per
                        // message, so it can be assigned after construction.
                        if (OnCallEvent != null)
                        {
                            var eventDto = JsonConvert.DeserializeObject<CallDto>(message.Text);
                            if (eventDto == null) throw new InvalidOperationException("Bad json: " + message.Text);

                            OnCallEvent(eventDto);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e);
                    }
                });
        }


        public Action<CallDto> OnCallEvent { get; set; }
        
        public bool IsConnected => !_disconnectionHappened && _webSocket.IsRunning;

        public string Url { get; }
        public string Domain { get; }

        public async Task Connect()
        {
            // StartOrFail throws if the socket cannot start rather than returning quietly.
            await _webSocket.StartOrFail();
        }

        public void Dispose()
        {
            _webSocket.Dispose();
        }
    }
}
