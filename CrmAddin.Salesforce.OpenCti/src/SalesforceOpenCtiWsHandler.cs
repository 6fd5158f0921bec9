/*
 * Runs a JSON request and response exchange over a WebSocket connection. Outgoing Requests are
 * serialized and raised through the Send event, addressed to one remembered context id: the latest
 * client to connect, or the one that asked to be the main connection. SendRequest blocks the
 * calling thread until a Response with the same Id arrives through HandleMessage or the timeout
 * passes, while PostRequest does not wait. Incoming bodies that do not read as a Response with an
 * Id go to MessageReceived as parsed JSON, and bodies that are not JSON are only logged.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Logging;
using CrmAddin.Salesforce.OpenCti.Dtos;

namespace CrmAddin.Salesforce.OpenCti
{
    internal class SalesforceOpenCtiWsHandler : IWebSocketHandler
    {
        /// <summary>
        /// Target of every outgoing message; overwritten on each connect and on each
        /// SetThisAsMainConnection message, so only one client receives requests at a time.
        /// </summary>
        private string _myContextId;
        /// <summary>
        /// Request id to waiter, filled by SendRequest and read from HandleMessage; a concurrent
        /// dictionary because replies arrive on a different thread than the one waiting.
        /// </summary>
        private readonly ConcurrentDictionary<string, PendingResponse> _pendingResponses = new ConcurrentDictionary<string, PendingResponse>();
        
        public event EventHandler<PreparedWsResponse> Send;
        internal event EventHandler<JToken> MessageReceived;

        public Task HandleClientConnected(PreparedWsRequest preparedWsRequest)
        {
            string message = $"Client connected: {preparedWsRequest.Path} {preparedWsRequest.ContextId} {preparedWsRequest.Body?.Length} B";
            DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Received, message);
            // Each new connection replaces the previous target.
            _myContextId = preparedWsRequest.ContextId;
            return Task.CompletedTask;
        }

        private PreparedWsResponse CreateMessage(Request req)
        {
            var json = JsonConvert.SerializeObject(req);
            return new PreparedWsResponse(_myContextId, json);
        }

        /// <summary>
        /// Fire and forget: nothing is registered, so any reply carrying this request's id falls
        /// through to the ignored branch of HandleMessage.
        /// </summary>
        internal void PostRequest(string method, params object[] args)
        {
            DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Sent, $"PostRequest {method} {args}");
            var req = new Request(method, args);
            Send.Invoke(this, CreateMessage(req));
        }

        internal T SendRequest<T>(TimeSpan timeout, string method, params object[] args)
        {
            DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Sent, $"SendRequest {method} {args}");
            var req = new Request(method, args);
            using (var pendingResponse = new PendingResponse())
            {
                // Registered before sending, so a reply that arrives before WaitForResult begins
                // is still matched; the event stays set, and the later wait returns at once.
                _pendingResponses[req.Id] = pendingResponse;
                Send.Invoke(this, CreateMessage(req));

                try
                {
                    return pendingResponse.WaitForResult<T>(timeout);
                }
                finally
                {
                    // Runs on success, timeout or conversion failure alike, so a reply arriving
                    // afterwards is logged as ignored rather than matched.
                    _pendingResponses.TryRemove(req.Id, out _);
                }
            }
        }

        public Task HandleMessage(PreparedWsRequest preparedWsRequest)
        {
            var body = Encoding.UTF8.GetString(preparedWsRequest.Body ?? Array.Empty<byte>());
            var message = $"Received: {preparedWsRequest.Path} {preparedWsRequest.ContextId} {body}";
            DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Received, message);
            try
            {
                var res = JsonConvert.DeserializeObject<Response>(body);
                // A missing Id is turned into a JsonException on purpose, so the catch below
                // forwards the body to MessageReceived. For example, {"method":"x"} goes there,
                // and so does a JSON array, which cannot bind to Response.
                if (res.Id == null)
                {
                    throw new JsonException();
                }
                else if (_pendingResponses.TryGetValue(res.Id, out var p))
                {
                    p.Set(res);
                }
                else if (res.Id == "SetThisAsMainConnection")
                {
                    string fromMainLog = $"Client set to main context : {preparedWsRequest.Path} {preparedWsRequest.ContextId} {preparedWsRequest.Body?.Length} B";
                    DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Received, fromMainLog);
                    _myContextId = preparedWsRequest.ContextId;
                }
                else
                {
                    DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Received, $"Response ignored: {body}");
                }
            }
            catch (JsonException)
            {
                try
                {
                    // The body is parsed a second time as arbitrary JSON for subscribers.
                    MessageReceived?.Invoke(this, JToken.Parse(body));
                }
                catch (JsonException)
                {
                    DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Received, $"Received message that was not JSON: {body}");
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Carries one reply from the thread in HandleMessage to the thread blocked in SendRequest.
        /// </summary>
        private class PendingResponse : IDisposable
        {
            private readonly ManualResetEventSlim _received = new ManualResetEventSlim();
            private Response _response;

            internal T WaitForResult<T>(TimeSpan timeout)
            {
                if (_received.Wait(timeout))
                {
                    // Conversion to T happens on the waiting thread, so a type mismatch throws to
                    // the caller of SendRequest.
                    return _response.Result.ToObject<T>();
                }
                throw new TimeoutException();
            }

            internal void Set(Response response)
            {
                // Stored before the event is set, so the woken waiter reads the response.
                _response = response;
                _received.Set();
            }

            #region IDisposable Support
            /// <summary>
            /// Guards against disposing the event twice.
            /// </summary>
            private bool disposedValue = false;

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        _received.Dispose();
                    }
                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }
    }
}
