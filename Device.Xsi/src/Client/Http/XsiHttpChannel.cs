using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;

namespace Device.Xsi.Client.Http
{
    // The XSI event channel: one streaming request that carries the channel, heartbeats and subscription events;
    // the client sends a heartbeat each interval and acknowledges every event; subscriptions deliver to its channel set.
    public class XsiHttpChannel : IDisposable
    {
        public enum ChannelState
        {
            Idle,
            Open,
            Faulted,
            Stopped
        }

        private const int ChannelExpires = 3600;
        private readonly XsiHttpClient _client;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly ContinuousXmlReader2 _reader = new ContinuousXmlReader2();
        private Timer _heartbeat;

        public XsiHttpChannel(string channelSetId, XsiHttpClient client)
        {
            ChannelSetId = channelSetId;
            _client = client;
        }

        public object SyncRoot { get; } = new object();
        public string ChannelSetId { get; }
        public string ChannelId { get; private set; }
        public ChannelState State { get; private set; }
        public Exception Error { get; private set; }
        public DateTime LastHeartBeatTime { get; private set; }
        public Action<SubscriptionEvent> OnSubscription { get; set; }
        public event EventHandler StateChanged;

        public async Task Initialize(TimeSpan heartbeatInterval)
        {
            var channel = new Channel
            {
                channelSetId = ChannelSetId, priority = 1, prioritySpecified = true, weight = 100, weightSpecified = true,
                expires = ChannelExpires, expiresSpecified = true, applicationId = _client.PrimaryApplicationId
            };
            var response = await _client.StreamingRequestAsync(HttpMethod.Post, _client.Events, "channel", channel.SerializeToXml());
            var stream = await response.Content.ReadAsStreamAsync();
            var opened = new TaskCompletionSource<bool>();
            LastHeartBeatTime = DateTime.Now;
            _ = Task.Run(() => ReadLoop(stream, opened));
            await opened.Task;
            _heartbeat = new Timer(_ => SendHeartbeat(), null, heartbeatInterval, heartbeatInterval);
        }

        private async Task ReadLoop(Stream stream, TaskCompletionSource<bool> opened)
        {
            var buffer = new byte[8192];
            // One decoder for the whole stream keeps a character split across reads whole.
            var decoder = Encoding.UTF8.GetDecoder();
            var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
            try
            {
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cts.Token)) > 0)
                {
                    foreach (var doc in _reader.Append(new string(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0))))
                    {
                        OnDocument(doc, opened);
                    }
                }
                throw new IOException("The event channel was closed by the server");
            }
            catch (Exception e)
            {
                opened.TrySetException(e);
                if (!_cts.IsCancellationRequested) Fault(e);
            }
            finally
            {
                stream.Dispose();
            }
        }

        private void OnDocument(XmlDocument doc, TaskCompletionSource<bool> opened)
        {
            switch (doc.DocumentElement?.LocalName)
            {
                case "Channel":
                    ChannelId = doc.OuterXml.DeserializeFromXml<Channel>().channelId;
                    SetState(ChannelState.Open);
                    opened.TrySetResult(true);
                    break;
                case "ChannelHeartBeat":
                    lock (SyncRoot) LastHeartBeatTime = DateTime.Now;
                    break;
                case "Event":
                    var ev = doc.OuterXml.DeserializeFromXml<BaseEvent>();
                    if (ev is SubscriptionEvent se)
                    {
                        _ = Acknowledge(se.eventID);
                        OnSubscription?.Invoke(se);
                    }
                    else if (ev is ChannelTerminatedEvent)
                    {
                        Fault(new InvalidOperationException("The event channel was terminated by the server"));
                    }
                    break;
            }
        }

        private Task Acknowledge(string eventId)
        {
            var response = new EventResponse1 { eventID = eventId, statusCode = 200, reason = "OK" };
            return _client.RequestAsync(HttpMethod.Post, _client.Events, "channel/eventresponse", response.SerializeToXml())
                .ContinueWith(t => Logger.Warning("Event response failed: " + t.Exception?.InnerException?.Message), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void SendHeartbeat()
        {
            if (State != ChannelState.Open) return;
            _client.RequestAsync(HttpMethod.Put, _client.Events, $"channel/{ChannelId}/heartbeat", logRequest: false, logResponse: false)
                .ContinueWith(t => Fault(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void Fault(Exception e)
        {
            lock (SyncRoot)
            {
                if (State == ChannelState.Faulted || State == ChannelState.Stopped) return;
                Error = e;
            }
            SetState(ChannelState.Faulted);
        }

        private void SetState(ChannelState state)
        {
            lock (SyncRoot) State = state;
            StateChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public async Task<Subscription> Subscribe(string userId, EventPackage ep, int expires, bool isSelf)
        {
            var s = new Subscription
            {
                @event = ep, eventSpecified = true, expires = expires, expiresSpecified = true, Item = ChannelSetId,
                applicationId = isSelf ? _client.PrimaryApplicationId : _client.SecondaryApplicationId
            };
            var res = await _client.RequestAsync(HttpMethod.Post, _client.Events, $"user/{userId}/subscription", s.SerializeToXml());
            return res.DeserializeFromXml<Subscription>();
        }

        public async Task<Subscription> UpdateSubscription(string subscriptionId, EventPackage ep, int expires, bool isSelf)
        {
            var s = new Subscription { expires = expires, expiresSpecified = true };
            var res = await _client.RequestAsync(HttpMethod.Put, _client.Events, $"subscription/{subscriptionId}", s.SerializeToXml());
            return string.IsNullOrEmpty(res) ? new Subscription { subscriptionId = subscriptionId, @event = ep, expires = expires } : res.DeserializeFromXml<Subscription>();
        }

        public Task Unsubscribe(string subscriptionId)
        {
            return _client.RequestAsync(HttpMethod.Delete, _client.Events, $"subscription/{subscriptionId}");
        }

        public async Task Stop()
        {
            lock (SyncRoot) State = ChannelState.Stopped;
            _heartbeat?.Dispose();
            _cts.Cancel();
            if (ChannelId != null) await _client.RequestAsync(HttpMethod.Delete, _client.Events, $"channel/{ChannelId}");
        }

        public void Dispose()
        {
            _heartbeat?.Dispose();
            _cts.Cancel();
        }
    }
}
