/*
 * Runs an OCI client over one TCP or SSL connection, sending each request as an XML document and
 * turning the reply into a typed result. Connect opens the socket and starts a background read
 * loop that decodes incoming bytes, collects them into XML documents and hands each one to
 * ParseResponse. ParseResponse completes the single pending request slot that
 * SendOciCommandAndWait created before writing. Callers are expected to Connect, then
 * Authenticate, then issue commands, and finally Disconnect or Dispose.
 */
namespace Device.Xsi.Client
{
	using IXRIRIX.Common.Extensions;
	using System;
	using Nito.AsyncEx;
	using System.Collections.Generic;
	using System.Linq;
	using System.IdentityModel.Tokens.Jwt;
	using System.IO;
	using System.Net.Security;
	using System.Net.Sockets;
	using System.Security.Authentication;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.XPath;
	using IXRIRIX.Common.Misc;
	using IXRIRIX.Common.Networking;
	using IXRIRIX.Common.Utils;

	public class OciClient : IDisposable
	{
		private const string XmlNamespace = "http://www.w3.org/2001/XMLSchema-instance";
		/// <summary>
		/// Maps each request that SendCommand accepts to the child element of the reply's command
		/// element that holds its table; any other request name is rejected.
		/// </summary>
		private static readonly Dictionary<string, string> RequestToXmlRootMap = new Dictionary<string, string>
		{
			{Requests.UserServiceGetAssignmentList, "servicePacksAssignmentTable"},
			{Requests.GroupCallCenterGetAgentList, "agentTable"},
		};
		/// <summary>
		/// Held for a whole exchange, so that Authenticate's several requests or one SendCommand
		/// cannot interleave with another caller.
		/// </summary>
		private readonly AsyncLock _oneCommandAtATimeLock = new AsyncLock();
		private readonly AsyncLock _writerLock = new AsyncLock();
		private RunningTask _task;
		private TcpClient _client;

		private Stream _stream;
		/// <summary>
		/// A single slot, so only one request can await a reply at a time; the two locks keep it
		/// that way.
		/// </summary>
		private TaskCompletionSource<Response> _pendingRequest;
		private string _sessionId;

		/// <summary>
		/// In milliseconds, used both as the connect timeout and as the wait for each reply.
		/// </summary>
		public int Timeout { get; set; } = 15000;
		public string Server { get; set; }
		public string User { get; set; }
		public string Password { get; set; }
		/// <summary>
		/// Used only to decode incoming bytes; outgoing documents are always encoded as UTF-8.
		/// Because this is a single-byte encoding, decoding each chunk separately never splits a
		/// character.
		/// </summary>
		public Encoding Encoding { get; set; } = Encoding.GetEncoding("ISO-8859-1");
		public int Port { get; set; } = 2208;
		public int SslPort { get; set; } = 2209;
		public bool UseSsl { get; set; } = true;
		/// <summary>
		/// Values of 22 and above select the plain-password login; lower values use the
		/// nonce-signed login.
		/// </summary>
		public int Version { get; set; } = 14;

		public async Task Connect()
		{
			var host = Server;
			var port = UseSsl ? SslPort : Port;
			// A Server of "myhost:3000" gives host "myhost" and port 3000, overriding the port
			// UseSsl would pick while still passing the SSL flag. A name with no colon, or with
			// more than one, is used whole as the host.
			var hostPost = Server.Split(':');

			if (hostPost.Length == 2) {
				host = hostPost[0];
				port = int.Parse(hostPost[1]);
			}

			var res = await TcpClientFactory.Default.Connect(host, port, TimeSpan.FromMilliseconds(Timeout), UseSsl);
			// A new session id is made on each connect and is sent in every document built
			// afterwards.
			_sessionId = "Connect:" + Guid.NewGuid().ToString("D");
			_client = res.Item1;
			_stream = res.Item2;

			var reader = new ContinuousXmlReader2();
			// Only the first bytesRead bytes of the buffer are valid, so they are copied out
			// before decoding.
			_task = RunningTask.Start(ct => _stream.ReadForeverAsync(ct, async (bytes, bytesRead) => {
				var buffer = new byte[bytesRead];
				Array.Copy(bytes, buffer, bytesRead);
				var receivedString = Encoding.GetString(buffer);

				foreach (var xDoc in reader.Append(receivedString)) {
					// Any exception from parsing a reply is dropped here, so a reply that cannot
					// be matched leaves the waiting request to run into its timeout.
					try {
						await this.ParseResponse(xDoc);
					}
					catch {
					}
				}
			}, 1024));
		}

		public Task<GenericResponseDto> GetUserServiceAssignmentList()
		{
			return SendCommand(Requests.UserServiceGetAssignmentList,
				DictionaryUtils.CreateStringDictionaryAndAdd("userId", User));
		}

		public Task<GenericResponseDto> GetGroupCallCenterGetAgentList(string serviceUserId)
		{
			return SendCommand(Requests.GroupCallCenterGetAgentList, new Dictionary<string, string>
			{
				{"serviceUserId", serviceUserId}
			});
		}

		public async Task<GenericResponseDto> SendCommand(string cmd, Dictionary<string, string> payload = null)
		{
			using (await _oneCommandAtATimeLock.LockAsync()) {
				if (!RequestToXmlRootMap.TryGetValue(cmd, out var rootElement))
					throw new NotSupportedException($"{cmd} not supported");

				var r = await SendOciCommandAndWait(cmd, payload);

				var root = r.Command.Element(rootElement);

				// For a table with headings A and B and one row of cells a and b, this yields
				// ColHeadings ["A","B"] and Rows [["a","b"]].
				var parsed = new GenericResponseDto
				{
					ColHeadings = root.Elements("colHeading").Select(s => s.Value).ToArray(),
					Rows = root.Elements("row").Select(s => s.Elements("col").Select(z => z.Value).ToArray()).ToArray()
				};

				return parsed;
			}
		}

		public async Task Authenticate()
		{
			using (await _oneCommandAtATimeLock.LockAsync()) {
				var res = await SendOciCommandAndWait(Requests.Authentication,
					DictionaryUtils.CreateStringDictionaryAndAdd("userId", User));

				// The first reply must be an AuthenticationResponse; any other type is thrown with
				// its type name as the message.
				if (!res.Type.Equals(Responses.AuthenticationResponse, StringComparison.OrdinalIgnoreCase))
					throw new InvalidOperationException(res.Type);

				var failure = res.Command.XPathSelectElement("commandData/User/Failure");
				if (failure != null) {
					throw new OciException(failure.GetAttributeValue("failureCause"));
				}

				if (Version >= 22) {
					var auth = await SendOciCommandAndWait(Requests.Login22, DictionaryUtils.CreateStringDictionaryAndAdd("userId", User)
						.AddInline("password", Password));

					if (!auth.Type.Equals(Responses.LoginResponse22, StringComparison.OrdinalIgnoreCase))
						throw new InvalidOperationException(auth.Type);

					failure = auth.Command.XPathSelectElement("commandData/User/Failure");
					if (failure != null) {
						throw new OciException(failure.GetAttributeValue("failureCause"));
					}
				}
				else {
					// The nonce from the authentication reply is combined with the password hash
					// so that the older login never sends the password itself.
					var nonce = res.Command.Element("nonce").Value;

					// The reply to the older login is checked for a failure element, like
					// the version 22 path.
					var auth = await SendOciCommandAndWait(Requests.Login14Sp4, DictionaryUtils.CreateStringDictionaryAndAdd("userId", User)
						.AddInline("signedPassword", HashPassword(Password, nonce)));

					failure = auth.Command.XPathSelectElement("commandData/User/Failure");
					if (failure != null) {
						throw new OciException(failure.GetAttributeValue("failureCause"));
					}
				}
			}
		}

		/// <summary>
		/// Cancels and awaits the read loop first, then releases the stream and client whatever
		/// happens, and clears them so Connect can open a new connection.
		/// </summary>
		public async Task Disconnect()
		{
			try {
				if (_task != null) {
					await _task.CancelAndWait(true);
					_task.Dispose();
					_task = null;
				}
			}
			catch {
			}
			finally {
				_stream?.Dispose();
				_client?.Dispose();
				_stream = null;
				_client = null;
			}
		}

		private static class Requests
		{
			public const string Authentication = "AuthenticationRequest";
			public const string Login22 = "LoginRequest22";
			public const string Login14Sp4 = "LoginRequest14sp4";

			public const string UserServiceGetAssignmentList = "UserServiceGetAssignmentListRequest";

			public const string GroupCallCenterGetAgentList = "GroupCallCenterGetAgentListRequest";
		}

		private static class Responses
		{
			public const string AuthenticationResponse = "AuthenticationResponse";
			public const string LoginResponse22 = "LoginResponse22";
			/// <summary>
			/// Compared as a literal string with the xsi:type value, so a reply must use this exact
			/// prefix to be treated as an error.
			/// </summary>
			public const string ErrorResponse = "c:ErrorResponse";
		}

		public class OciException : Exception
		{
			public OciException(string failure)
				: base(failure)
			{
			}
		}

		/// <summary>
		/// Builds the root in namespace "C", while sessionId and command are reset to the empty
		/// namespace so they stay unqualified. The command name goes in xsi:type, and each payload
		/// pair becomes a child of command in the dictionary's enumeration order.
		/// </summary>
		public static XDocument BuildDocument(string sessionId, string command, IDictionary<string, string> payload = null)
		{
			XNamespace c = "C";
			var root = new XElement(c + "BroadsoftDocument")
				.WithAttribute("protocol", "OCI")
				.WithAttribute(XNamespace.Xmlns + "xsi", XmlNamespace);

			var session = new XElement("sessionId")
				.WithAttribute("xmlns", "")
				.WithValue(sessionId);

			root.Add(session);

			var co = new XElement("command")
				.WithAttribute("xmlns", "")
				.WithAttribute(XNamespace.Xmlns + "xsi", XmlNamespace)
				.WithAttribute((XNamespace)XmlNamespace + "type", command);

			if (payload != null) {
				foreach (var pair in payload) {
					var el = new XElement(pair.Key)
						.WithValue(pair.Value);
					co.Add(el);
				}
			}

			root.Add(co);


			return new XDocument(new XDeclaration("1.0", "utf-8", ""), root);
		}

		public class Response
		{
			public Response(string type, XElement command)
			{
				Type = type;
				Command = command;
			}

			public string Type { get; }
			public XElement Command { get; }
		}

		/// <summary>
		/// Sends the command with params, and wait till we receive a response
		/// </summary>
		/// <param name="command">The command to send</param>
		/// <returns>The response received for the command</returns>
		private async Task<Response> SendOciCommandAndWait(string command, IDictionary<string, string> payload = null)
		{
			using (await _writerLock.LockAsync()) {
				// Continuations run asynchronously so that completing this from the read loop does
				// not run the caller's code on the reading thread.
				_pendingRequest = new TaskCompletionSource<Response>(TaskCreationOptions.RunContinuationsAsynchronously);
				var cmd = BuildDocument(_sessionId, command, payload);

				var cmdStr = cmd.SaveToString();

				var bytes = Encoding.UTF8.GetBytes(cmdStr);
				await _stream.WriteAsync(bytes, 0, bytes.Length);
				await _stream.FlushAsync();

				// ReSharper disable once MethodSupportsCancellation
				var timeoutTask = Task.Delay(Timeout);
				var tcsTask = _pendingRequest.Task;

				// ReSharper disable twice MethodSupportsCancellation
				var completed = await Task.WhenAny(timeoutTask, tcsTask);
				// On timeout an OperationCanceledException is thrown; a faulted pending task, as
				// set for an error reply, makes Result throw an AggregateException wrapping the
				// OciException.
				if (completed == timeoutTask)
					throw new OperationCanceledException("Oci timeout");
				else
					return tcsTask.Result;
			}
		}

		private Task ParseResponse(XmlDocument doc)
		{
			var xDoc = doc.ToXDocument();
			var command = xDoc.XPathSelectElement("/*/command");

			var resultType = command.GetAttributeValue((XNamespace)XmlNamespace + "type");

			// An error reply faults the pending request with the text of its summary element.
			if (resultType == Responses.ErrorResponse)
				_pendingRequest.SetException(new OciException(command.Element("summary").Value));

			_pendingRequest.SetResult(new Response(resultType, command));

			return Task.CompletedTask;
		}

		/// <summary>
		/// Computes lower-case hex of MD5(nonce + ":" + lower-case hex of SHA-1(password)), with
		/// both inputs encoded as ASCII. Characters outside ASCII are replaced by the encoder's
		/// fallback before hashing.
		/// </summary>
		private string HashPassword(string password, string nonce)
		{
			var asciiEncoding = Encoding.ASCII.GetEncoder();
			var crypt = new System.Security.Cryptography.MD5CryptoServiceProvider();
			var hash = new StringBuilder();
			var crypto = new SHA1CryptoServiceProvider();

			var bytes = new byte[password.Length];
			asciiEncoding.GetBytes(password.ToCharArray(), 0, password.Length, bytes, 0, true);
			var crypto1 = crypto.ComputeHash(bytes);
			int i;
			var hash1 = new StringBuilder();
			for (i = 0; i <= crypto1.Length - 1; i++)
				hash1.Append(crypto1[i].ToString("x2"));

			// Lower-casing here also lowers any capitals in the nonce.
			password = (nonce + ":" + hash1).ToLower();

			bytes = new byte[password.Length];
			asciiEncoding.GetBytes(password.ToCharArray(), 0, password.Length, bytes, 0, true);

			crypto1 = crypt.ComputeHash(bytes);


			hash = new StringBuilder();
			for (i = 0; i <= crypto1.Length - 1; i++)
				hash.Append(crypto1[i].ToString("x2"));
			return hash.ToString().ToLower();
		}

		/// <summary>
		/// Closes and disposes the connection but neither cancels the read loop nor clears the
		/// fields; Disconnect does the full teardown.
		/// </summary>
		public void Dispose()
		{
			_client?.Close();
			_client?.Dispose();
			_stream?.Dispose();
		}

		public class GenericResponseDto
		{
			public string[] ColHeadings { get; set; }
			public string[][] Rows { get; set; }
		}
	}
}
