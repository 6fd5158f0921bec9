/*
 * Holds one session's link to the local service. Commands go out as HTTP GET requests carrying the
 * session id, and notifications come back over a WebSocket. Connect opens the socket and starts a
 * background reader that passes each text message to OnData, which deserialises it and raises
 * Data. Disconnect stops that reader and then closes the socket's output side, while Dispose only
 * releases the socket. UcOneClient.Connect creates the channel with the session id the service
 * returned, and Connect must run before any notification arrives.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Device.UcOne.Client.Dto;
using Device.UcOne.Client.Dto.Common;
using Device.UcOne.Extensions;
using Newtonsoft.Json;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.UcOne.Client
{
    public class UcOneChannel : IDisposable
    {
        /// <summary>
        /// Each channel has one socket, and a ClientWebSocket can connect only once, so a second
        /// Connect on the same channel fails.
        /// </summary>
        private ClientWebSocket WebSocket { get; } = new ClientWebSocket();

        public UcOneChannel(UcOneClient parent, string sessionId)
        {
            Parent = parent;
            SessionId = sessionId;
        }

        public event EventHandler<ChannelDataEventArgs> Data;

        public UcOneClient Parent { get; }
        public string SessionId { get; }

        /// <summary>
        /// Sets cmd and session_id first, then copies the caller's parameters over them by key, so
        /// a parameter named cmd or session_id replaces the default. The response body is
        /// discarded, and a non-success status surfaces as an exception from GetStringAsync.
        /// </summary>
        public async Task Api(string cmd, Dictionary<string, string> parameters = null)
        {
            var query = new Dictionary<string, string>
            {
                {"cmd", cmd},
                {"session_id", SessionId}
            };
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    query[parameter.Key] = parameter.Value;
                }
            }
            var url = $"{UcOneClient.ApiUrl}?{CustomEscapeUri(query.ToQueryString())}";
            await Parent.HttpClient.GetStringAsync(url);
        }

        public async Task Connect()
        {
            // The socket is fully open before the reader starts on the next line, so OnData only
            // runs on a connected socket.
            await WebSocket.ConnectAsync(new Uri(string.Format(UcOneClient.WsUrlFmt, SessionId)), default);
            RunningTask = RunningTask.Start(ct => WebSocket.ReadForeverAsync(ct, OnData));
        }

        private static readonly JsonSerializerSettings JsonSerializerSettings;

        static UcOneChannel()
        {
            // With TypeNameHandling.None, any $type hints in the payload are ignored. The
            // notification field is resolved only by the event-name converter added below.
            JsonSerializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None
            };
            JsonSerializerSettings.Converters.Add(new NotificationJsonConverter());
        }

        public async Task Disconnect()
        {
            try
            {
                // Cancels and awaits the reader before the close frame goes out. The reader is
                // disposed and cleared even if waiting throws, so a later Disconnect skips this
                // step.
                if (RunningTask != null)
                {
                    try
                    {
                        // ReSharper disable once MethodSupportsCancellation
                        await RunningTask.CancelAndWait(true);
                    }
                    finally
                    {
                        RunningTask.Dispose();
                        RunningTask = null;
                    }
                }
            }
            finally
            {
                // Runs even when stopping the reader fails. CloseOutputAsync sends the close frame
                // without waiting for the peer's reply.
                await (WebSocket?.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Have a nice day!", default) ?? Task.CompletedTask);
            }
        }

        private Task OnData(string arg)
        {
            if (arg.IsNullOrEmpty())
            {
                //ignore empty packets
                return Task.CompletedTask;
            }

            var ea = new ChannelDataEventArgs(arg);
            // Every exception is swallowed. An unregistered event name makes the converter throw,
            // so Data is not raised for that message, and exceptions thrown by Data handlers are
            // dropped as well.
            try
            {
                ea.NotificationPacket = JsonConvert.DeserializeObject<NotificationPacketDto>(arg, JsonSerializerSettings);
                Data?.Invoke(this, ea);
            }
            catch
            {
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces every comma in the already built query string with %2C and leaves all other
        /// characters as they are.
        /// </summary>
        private static string CustomEscapeUri(string formdata)
        {
            return formdata.ReplaceAll(new Dictionary<string, string>
            {
                {",", "%2C"}
            });
        }

        public class ChannelDataEventArgs : EventArgs
        {
            public ChannelDataEventArgs(string raw)
            {
                Raw = raw;
            }

            /// <summary>
            /// True only when deserialisation returned null, for example for the text null. A
            /// packet without a notification field still counts as known.
            /// </summary>
            public bool IsUnknown => NotificationPacket == null;

            public string Raw { get; }
            
            public NotificationPacketDto NotificationPacket { get; set; }
        }

        /// <summary>
        /// Set by Connect and cleared by Disconnect; null means no reader is running.
        /// </summary>
        private RunningTask RunningTask { get; set; }

        /// <summary>
        /// Only disposes the socket; stopping the reader is left to Disconnect.
        /// </summary>
        public void Dispose()
        {
            WebSocket?.Dispose();
        }

        /// <summary>
        /// Command names passed as the cmd argument of Api; any listed parameters go in its
        /// dictionary.
        /// </summary>
        public static class Commands
        {
            /**
             * Params: none
             */
            public const string SubscribeEvents = "SubscribeEvents";

            /**
             * Params: cid: int, batch, start, end
             */
            public const string RequestContacts = "RequestContacts";

            /**
             * Params: cid: int, batch, start, end
             */
            public const string RequestGroups = "RequestGroups";

            /**
             * Params: local
             * Params: addr
             * Params: type: voice
             * Params: mode: audio
             */
            public const string StartCommunication = "StartCommunication";

            public const string CallAnswer = "CallAnswer";

            public const string CallHangup = "CallHangup";

            public const string CallHold = "CallHold";

            public const string CallSendDtmf = "CallSendDtmf";
        }
    }
}
