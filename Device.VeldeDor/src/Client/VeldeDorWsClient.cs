using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device.VeldeDor.Client.CommonDTO;
using Device.VeldeDor.Client.Exceptions;
using Device.VeldeDor.Client.WsDTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using Websocket.Client;

namespace Device.VeldeDor.Client
{
    // The call control websocket: requests {cseq, auth_info, service, method, params} answered by the reply with the same
    // cseq ({success, result} or {success: 0, error}); pushed events carry "event" and an attachment.
    public class VeldeDorWsClient : IDisposable
    {
        private const string Service = "CallControl";
        private readonly WebsocketClient _webSocket;
        private readonly string _sessionId;
        private readonly ConcurrentDictionary<string, TaskCompletionSource<WsGenericResponseDto>> _pending = new ConcurrentDictionary<string, TaskCompletionSource<WsGenericResponseDto>>();
        private int _cseq;
        private bool _disconnected;

        public VeldeDorWsClient(string url, string sessionId, Action<string> onMessage = null)
        {
            _sessionId = sessionId;
            _webSocket = new WebsocketClient(new Uri(url)) { IsReconnectionEnabled = false };
            _webSocket.DisconnectionHappened.Subscribe(s =>
            {
                _disconnected = true;
                foreach (var p in _pending.Values)
                    p.TrySetException(new InvalidOperationException("The call control connection was closed."));
            });
            _webSocket.MessageReceived.Subscribe(message =>
            {
                try
                {
                    onMessage?.Invoke(message.Text);
                    var dto = JsonConvert.DeserializeObject<WsGenericResponseDto>(message.Text);
                    if (dto.Event != null)
                        EventHandler?.Invoke(dto);
                    else if (dto.Cseq != null && _pending.TryRemove(dto.Cseq, out var tcs))
                        tcs.TrySetResult(dto);
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
            });
        }

        public Action<WsGenericResponseDto> EventHandler { get; set; }

        public bool IsConnected => !_disconnected && _webSocket.IsRunning;

        public Task Connect() => _webSocket.StartOrFail();

        public async Task<JObject> Request(BaseWsRequestDto request, string method)
        {
            request.Cseq = Interlocked.Increment(ref _cseq).ToString();
            request.AuthInfo = new AuthInfoDto(_sessionId);
            request.Service = Service;
            request.Method = method;
            var tcs = new TaskCompletionSource<WsGenericResponseDto>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[request.Cseq] = tcs;
            _webSocket.Send(JsonConvert.SerializeObject(request));
            if (await Task.WhenAny(tcs.Task, Task.Delay(15000)) != tcs.Task)
            {
                _pending.TryRemove(request.Cseq, out _);
                throw new TimeoutException(method + ": no reply");
            }
            var reply = tcs.Task.Result;
            if (reply.Success != 1)
                throw new PortaClientException(reply.Error?.Code, reply.Error?.Message ?? method + " failed");
            return reply.Result;
        }

        public void Dispose()
        {
            _webSocket.Dispose();
        }
    }
}
