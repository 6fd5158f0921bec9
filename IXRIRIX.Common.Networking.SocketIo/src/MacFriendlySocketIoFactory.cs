/*
 * Builds DefaultSocketIoClient instances whose WebSocket connections go through WebSocket4Net
 * instead of ClientWebSocket. Websocket4NetClient turns WebSocket4Net's event callbacks into the
 * pull-style ReceiveAsync the transport expects by queuing each frame in a channel. It also tracks
 * State itself from the Opened, Closed and Error events.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Transport;
using WebSocket4Net;
using WebSocketState = System.Net.WebSockets.WebSocketState;

namespace IXRIRIX.Common.Networking.SocketIo
{
	public class MacFriendlySocketIoFactory : ISocketIoFactory
	{
		public ISocketIoClient CreateClient(Uri uri, SocketIoParams options)
		{
			// A null IgnoreInvalidCertificates counts as false.
			return new DefaultSocketIoClient(uri, options, () => new Websocket4NetClient(options.IgnoreInvalidCertificates == true));
		}

		private class Websocket4NetClient : IClientWebSocket
		{
			private readonly bool _ignoreSsl;
			private WebSocket? _client;
			/// <summary>
			/// The unbounded channel queues both byte[] (binary) and string (text) messages. The
			/// event handlers write to it and ReceiveAsync reads from it.
			/// </summary>
			private readonly Channel<object?> _channel = Channel.CreateUnbounded<object?>(new UnboundedChannelOptions{ SingleReader = false, SingleWriter = false});

			private readonly ReceiveObservables _rx = new ReceiveObservables();
			public IObservable<string> TextObservable => _rx.Text;
			public IObservable<byte[]> BytesObservable => _rx.Bytes;

			public Websocket4NetClient(bool ignoreSsl)
			{
				_ignoreSsl = ignoreSsl;
			}

			public void Dispose()
			{
				_rx.Dispose();
				// _client is set only in ConnectAsync, so Dispose expects a prior connect.
				_client!.Dispose();
			}

			public async Task ConnectAsync(Uri uri, CancellationToken cancellationToken)
			{
				// Each connect builds a new WebSocket, and the handlers are attached before
				// OpenAsync so no early event is lost.
				_client = new WebSocket(uri.ToString());
				_client.Error += (sender, args) =>
				{
					State = WebSocketState.Aborted;
				};
				_client.Closed += (sender, args) =>
				{
					State = WebSocketState.Closed;
				};
				_client.Opened += (sender, args) =>
				{
					State = WebSocketState.Open;
				};
				_client.DataReceived += (sender, args) =>
				{
					_channel.Writer.TryWrite(args.Data);
				};
				_client.MessageReceived += (sender, args) =>
				{
					_channel.Writer.TryWrite(args.Message);
				};

				if (_ignoreSsl)
				{
					_client.Security.AllowUnstrustedCertificate = true;
					_client.Security.AllowCertificateChainErrors = true;
					_client.Security.AllowNameMismatchCertificate = true;
				}

				State = WebSocketState.Connecting;
				var opened = await _client.OpenAsync();
				// Open only if OpenAsync returned true and the Error handler did not already mark
				// it Aborted. For example, true with State Aborted still yields Aborted.
				State = opened && State != WebSocketState.Aborted ? WebSocketState.Open : WebSocketState.Aborted;
				_rx.Start(ReceiveAsync);
			}

			public async Task DisconnectAsync(CancellationToken cancellationToken)
			{
				try
				{
					await _client!.CloseAsync();
				}
				finally
				{
					// State becomes Closed even when CloseAsync throws.
					State = WebSocketState.Closed;
				}
			}

			public Task SendAsync(byte[] bytes, TransportMessageType type, bool endOfMessage, CancellationToken cancellationToken)
			{
				if (type == TransportMessageType.Binary)
				{
					return Task.Run(() => _client?.Send(bytes, 0, bytes.Length), cancellationToken);
				}
				if (type == TransportMessageType.Text)
				{
					return Task.Run(() => _client!.Send(Encoding.Default.GetString(bytes)), cancellationToken);
				}

				// Types other than Binary and Text are rejected.
				throw new NotSupportedException(type.ToString());
			}

			public async Task<WebSocketReceiveResult> ReceiveAsync(int bufferSize, CancellationToken cancellationToken)
			{
				var data = await _channel.Reader.ReadAsync(cancellationToken);
				// Text is re-encoded as UTF-8. Each queued item is returned whole as one complete
				// message, so bufferSize is not used.
				var buffer = data is string s ? Encoding.UTF8.GetBytes(s) : (byte[])data!;
				return new WebSocketReceiveResult
				{
					Buffer = buffer!,
					Count = buffer!.Length,
					EndOfMessage = true,
					MessageType = data is string ? TransportMessageType.Text : TransportMessageType.Binary
				};
			}

			public void AddHeader(string key, string val)
			{
			}

			public void SetProxy(IWebProxy proxy)
			{
			}

			public WebSocketState State { get; private set; }
		}
	}
}
