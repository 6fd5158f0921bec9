/*
 * Wraps the SocketIOClient library behind ISocketIoClient. The constructor turns the optional
 * fields of SocketIoParams into SocketIOOptions and picks the WebSocket factory. It then routes
 * every incoming event to OnMessage as a string and mirrors the socket's lifecycle events into
 * State. PatchedClientWebSocket adapts a System.Net ClientWebSocket to the library's
 * IClientWebSocket when invalid certificates are to be accepted.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Transport;
using WebSocket4Net;
using WebSocketState = System.Net.WebSockets.WebSocketState;

namespace IXRIRIX.Common.Networking.SocketIo
{
	public class DefaultSocketIoClient : ISocketIoClient
	{
		private readonly SocketIOClient.SocketIO _socket;

		/// <summary>
		/// Only parameters that have a value override the library's defaults. A caller-supplied
		/// factory takes priority over IgnoreInvalidCertificates.
		/// </summary>
		public DefaultSocketIoClient(Uri uri, SocketIoParams p, Func<IClientWebSocket>? customWebSocketFactory = null)
		{
			var options = new SocketIOOptions();

			if (p.EIO.HasValue)
			{
				options.EIO = p.EIO.Value;
			}

			if (p.IsWebsocketTransport.HasValue)
			{
				options.Transport = p.IsWebsocketTransport.Value
					? SocketIOClient.Transport.TransportProtocol.WebSocket
					: SocketIOClient.Transport.TransportProtocol.Polling;
			}

			if (p.Path != null)
			{
				options.Path = p.Path;
			}

			if (p.Query != null)
			{
				// Flattens multi-valued keys into one pair per value, so key "a" with values "1"
				// and "2" becomes (a,1),(a,2).
				options.Query = p.Query.AllKeys.SelectMany(p.Query.GetValues, (k,v)=> new KeyValuePair<string?,string?>(k,v)).ToArray();
			}

			_socket = new SocketIOClient.SocketIO(uri, options);
			_socket.HttpClient = HttpClientFactory.Default.CreateHttpClient();

			if (customWebSocketFactory != null)
			{
				_socket.ClientWebSocketProvider = customWebSocketFactory;
			}
			else if (p.IgnoreInvalidCertificates == true)
			{
				// The provider runs once per connection attempt, so each attempt gets a fresh
				// ClientWebSocket.
				_socket.ClientWebSocketProvider = () =>
				{
					var ws = new ClientWebSocket();
					var optionsType = ws.Options.GetType();
					// The property is looked up by reflection, so when the runtime's options type
					// lacks it, setter is null and the socket keeps its default certificate
					// validation.
					var setter = optionsType.GetProperty("RemoteCertificateValidationCallback");
					if (setter != null)
					{
						// The callback returns true for every certificate, chain and error set, so
						// any server certificate is accepted.
						setter.SetValue(ws.Options, new System.Net.Security.RemoteCertificateValidationCallback((sender, certificate, chain, errors) => true));
					}

					return new PatchedClientWebSocket(ws);
				};
			}

			// The handlers are attached after the provider and HttpClient are set, and before
			// Connect can be called, so no event or state change is missed.
			_socket.OnAny(Handler);
			_socket.OnConnected += (sender, args) =>
			{
				State = WebSocketState.Open;
			};
			_socket.OnDisconnected += (sender, s) =>
			{
				State = WebSocketState.Closed;
			};
			_socket.OnError += (sender, s) =>
			{
				State = WebSocketState.Aborted;
			};
		}

		/// <summary>
		/// Passes the response text as the payload and always passes null as the third argument.
		/// </summary>
		private void Handler(string eventname, SocketIOResponse response)
		{
			OnMessage?.Invoke(eventname, response.ToString(), null);
		}

		/// <summary>
		/// Holds the enum default (None) until Connect sets Connecting. After that, only the
		/// socket's connected, disconnected and error events change it.
		/// </summary>
		public WebSocketState State { get; private set; }

		public Task Emit(string e, params object[]? payload)
		{
			return _socket.EmitAsync(e, payload);
		}

		/// <summary>
		/// State is set to Connecting before awaiting, so a fast OnConnected can move it to Open
		/// before the await returns.
		/// </summary>
		public async Task Connect()
		{
			State = WebSocketState.Connecting;
			await _socket.ConnectAsync();
		}

		public OnSocketIoMessageDelegate? OnMessage { get; set; }

		public Task Disconnect()
		{
			return _socket.DisconnectAsync();
		}

		public void Dispose()
		{
			_socket?.Dispose();
		}

		private class PatchedHttpClient
		{
			private readonly HttpClient _httpClient;

			public PatchedHttpClient(HttpClient client)
			{
				_httpClient = client;
			}

			private static readonly HashSet<string> AllowedHeaders = new HashSet<string>
			{
				"user-agent"
			};

			public void AddHeader(string name, string value)
			{
				if (_httpClient.DefaultRequestHeaders.Contains(name))
				{
					_httpClient.DefaultRequestHeaders.Remove(name);
				}

				if (AllowedHeaders.Contains(name.ToLower()))
				{
					_httpClient.DefaultRequestHeaders.TryAddWithoutValidation(name, value);
				}
				else
				{
					_httpClient.DefaultRequestHeaders.Add(name, value);
				}
			}

			public IEnumerable<string> GetHeaderValues(string name)
			{
				return _httpClient.DefaultRequestHeaders.GetValues(name);
			}

			public void SetProxy(IWebProxy proxy)
			{
			}

			public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				return _httpClient.SendAsync(request, cancellationToken);
			}

			public Task<HttpResponseMessage> PostAsync(string? requestUri, HttpContent? content, CancellationToken cancellationToken)
			{
				return _httpClient.PostAsync(requestUri, content, cancellationToken);
			}

			public Task<string> GetStringAsync(Uri requestUri)
			{
				return _httpClient.GetStringAsync(requestUri);
			}

			public void Dispose()
			{
				_httpClient.Dispose();
			}
		}

		private class PatchedClientWebSocket : IClientWebSocket
		{
			private readonly ClientWebSocket _ws;

			public PatchedClientWebSocket(ClientWebSocket ws)
			{
				_ws = ws;
			}

			/// <summary>
			/// Read live from the wrapped socket rather than tracked separately.
			/// </summary>
			public WebSocketState State => _ws.State;

			private readonly ReceiveObservables _rx = new ReceiveObservables();
			public IObservable<string> TextObservable => _rx.Text;
			public IObservable<byte[]> BytesObservable => _rx.Bytes;

			public async Task ConnectAsync(Uri uri, CancellationToken cancellationToken)
			{
				await _ws.ConnectAsync(uri, cancellationToken).ConfigureAwait(false);
				// Receiving starts only after the handshake completes, since ReceiveAsync needs an
				// open socket.
				_rx.Start(ReceiveAsync);
			}

			public async Task DisconnectAsync(CancellationToken cancellationToken)
			{
				await _ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, cancellationToken).ConfigureAwait(false);
			}

			public async Task SendAsync(byte[] bytes, TransportMessageType type, bool endOfMessage, CancellationToken cancellationToken)
			{
				// Any type other than Binary is sent as a Text frame.
				var messageType = WebSocketMessageType.Text;
				if (type == TransportMessageType.Binary)
				{
					messageType = WebSocketMessageType.Binary;
				}

				await _ws.SendAsync(new ArraySegment<byte>(bytes), messageType, endOfMessage, cancellationToken).ConfigureAwait(false);
			}

			public async Task<WebSocketReceiveResult> ReceiveAsync(int bufferSize, CancellationToken cancellationToken)
			{
				// A new buffer is allocated per call. Only the first Count bytes are valid, and a
				// message larger than bufferSize arrives over several calls with EndOfMessage
				// false.
				var buffer = new byte[bufferSize];
				var result = await _ws.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken).ConfigureAwait(false);
				// The message type is converted by its numeric value from WebSocketMessageType.
				return new WebSocketReceiveResult
				{
					Count = result.Count,
					MessageType = (TransportMessageType)result.MessageType,
					EndOfMessage = result.EndOfMessage,
					Buffer = buffer
				};
			}

			public void AddHeader(string key, string val)
			{
				_ws.Options.SetRequestHeader(key, val);
			}

			public void SetProxy(IWebProxy proxy)
			{
				_ws.Options.Proxy = proxy;
			}

			public void Dispose()
			{
				// _rx is disposed before the socket it reads from.
				_rx.Dispose();
				_ws.Dispose();
			}
		}
	}
}
