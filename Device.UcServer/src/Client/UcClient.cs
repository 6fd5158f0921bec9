/*
 * Implements a client for a request/response XML protocol over a TCP stream, with typed helpers
 * for login, device, user, contact, call and monitor operations. Every helper builds a DbPacket
 * through CreateRequest, which stamps a fresh RequestId, and sends it through ExecuteRequest.
 * ExecuteRequest registers a TaskCompletionSource under that id in _pendingRequests before writing
 * the XML. After Connect, a background loop feeds received bytes to OnDataAsync, which decodes
 * UTF-8 and splits the text into XML documents. OnDocument then completes the matching pending
 * request, or raises Packet for documents nobody is waiting on, such as monitor events. Login must
 * run first, because it fills SessionId, UserId and PolicyId, and GetMyUser and GetMyUserProfile
 * read UserId.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Device.UcServer.Client.Exception;
using Device.UcServer.Client.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;

namespace Device.UcServer.Client
{
    public class UcClient : IDisposable
    {
        /// <summary>
        /// Mixed into the login hash input between the lowercased user name and the password; see
        /// EncodeHash.
        /// </summary>
        private static readonly string dbPasswordHash = "UnifiedCommunications";

        /// <summary>
        /// Milliseconds that ExecuteRequest hands to GetResultWithin, so 15000 means 15 seconds.
        /// The same number is also sent as the Timeout field in FetchContacts and FetchCallHistory.
        /// </summary>
        public const int WaitTimeout = 15000;
        public const int DefaultPort = 21050;

        /// <summary>
        /// The background read loop started by Connect. It is null before Connect and after
        /// Disconnect.
        /// </summary>
        private RunningTask _readingTask;
        /// <summary>
        /// Prefix for peer monitor ids. MonitorPeer and UnmonitorPeer both build the id as
        /// "Peer:&lt;peerId&gt;", so the two must stay in step to end the monitor they started.
        /// </summary>
        private const string PeerMonitorId = "Peer";

        public string Host { get; set; } = "";
        public int Port { get; set; } = DefaultPort;

        public string SessionId { get; private set; }

        public string UserId { get; private set; }

        public string PolicyId { get; private set; }

        public System.Net.Sockets.TcpClient TcpClient { get; private set; }

        public System.IO.Stream Stream { get; private set; }

        /// <summary>
        /// Collects decoded text across reads and returns each XML document once it is complete.
        /// Connect resets it so leftovers from an earlier connection are dropped.
        /// </summary>
        private readonly ContinuousXmlReader2 _continuousXmlReader = new ContinuousXmlReader2();

        /// <summary>
        /// A stateful decoder is used instead of Encoding.UTF8.GetString, so that a multi-byte
        /// character split across two reads is held over and decoded whole on the next read.
        /// </summary>
        private readonly Decoder _utf8Decoder = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Maps a RequestId to the task waiting for its reply. It is written by senders and read by
        /// the receive loop on another thread, hence the concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<DbPacket>> _pendingRequests =
            new ConcurrentDictionary<string, TaskCompletionSource<DbPacket>>();

        /// <summary>
        /// Raised after a request's bytes have been written and flushed, with those exact bytes.
        /// </summary>
        public event EventHandler<UcDataEventArgs> Sent;
        /// <summary>
        /// Raised for every chunk read from the stream, before it is decoded.
        /// </summary>
        public event EventHandler<UcDataEventArgs> Received;
        /// <summary>
        /// Raised for incoming documents whose RequestId matches no pending request.
        /// </summary>
        public event EventHandler<UcPacketEventArgs> Packet;

        public async Task<DbPacket> Login(string application, string username, string password)
        {
            var request = CreateRequest();

            request["Command"] = "Login";
            request["UTC"] = "1";
            request["Application"] = application;
            // The server gets the name uppercased while the hash uses it lowercased. For example,
            // "Bob" with password "pw" sends User "BOB" and hashes "bob:UnifiedCommunications:pw".
            request["User"] = username.ToUpper();
            request["Password"] = EncodeHash($"{username.ToLower()}:{dbPasswordHash}:{password}");
            request["Transport"] = "UCClient 4.0";

            var response = await ExecuteRequest(request, CancellationToken.None);

            // Stored only after a successful reply, because OnDocument turns a failed result into
            // an exception that skips these lines.
            SessionId = response["SessionId"];
            UserId = response["UserId"];
            PolicyId = response["PolicyId"];

            return response;
        }

        public async Task<DbPacket> RequestResource(string resource)
        {
            var request = CreateRequest();

            request["Command"] = "RequestResource";
            request["Resource"] = resource;
            request["Version"] = "4.2";

            return await ExecuteRequest(request, CancellationToken.None);
        }

        public async Task<DbPacket> MonitorDevice(string extension, string monitorRef)
        {
            var request = CreateRequest();

            request["Entity"] = "Device";
            request["Command"] = "Monitor";
            request["MonitorId"] = monitorRef;
            // Backslash-separated keys address nested entries, which is how the reply is read back
            // below with SubPacket("Entities\\Entity").
            request["Filter\\ShortName"] = extension;
            request["Fields\\All"] = "";
            request["Fields\\State"] = "";
            request["Fields\\ForwardState"] = "";
            request["Fields\\DndState"] = "";
            request["SendValues"] = "1";

            var response = await ExecuteRequest(request, CancellationToken.None);

            // Returns only the entity sub-packet, not the whole reply envelope.
            return response.SubPacket("Entities\\Entity");
        }

        public async Task<DbPacket> GetDevice(string extension)
        {
            var request = CreateRequest();

            request["Entity"] = "Device";
            request["Command"] = "Get";
            request["Filter\\ShortName"] = extension;
            request["Fields\\All"] = "";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response.SubPacket("Entities\\Entity");
        }

        public async Task<DbPacket> GetMyUserProfile()
        {
            // Relies on UserId having been set by Login. Before that it is null.
            return await GetUserProfile(this.UserId);
        }

        public async Task<DbPacket> GetUserProfile(string userId)
        {
            var request = CreateRequest();

            request["Entity"] = "UserProfile";
            request["Command"] = "Get";
            request["Filter\\UserId"] = userId;
            request["Fields\\All"] = "";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response.SubPacket("Entities\\Entity");
        }

        public async Task<RawImage> GetPicture(string filename)
        {
            var request = CreateRequest();

            request["Entity"] = "Session";
            request["Command"] = "Download";
            request["Filename"] = filename;

            var response = await ExecuteRequest(request, CancellationToken.None);
            // The reply carries the file as base64 text in Data. Convert.FromBase64String throws
            // FormatException if that text is not valid base64.
            var data = response["Data"];
            var buffer = Convert.FromBase64String(data);

            return new RawImage(buffer);
        }

        public async Task<DbPacket> MonitorPeer(string peerId, bool isUser)
        {
            var request = CreateRequest();

            // One method covers both user and device peers. Only the entity type changes, while
            // the filter always matches on Id.
            request["Entity"] = isUser ? "User" : "Device";
            request["Command"] = "Monitor";
            request["MonitorId"] = $"{PeerMonitorId}:{peerId}";
            request["Filter\\Id"] = peerId;
            request["Fields\\All"] = "";
            request["Events"] = "";
            // CreatePackets is handed one comma-separated string naming every event field to
            // subscribe to.
            request.SubPacket("Events").CreatePackets(
                "Id,ShortName,Name,Department,State,Availability,UserState,AgentState,DirectionState,MessageState,ContactState,DndState,ForwardState,DDI,CurrentTel,Location,AbsenceText,Hide,Privacy,Email");
            request["InitialValues"] = "1";

            var response = await ExecuteRequest(request, CancellationToken.None);
            return response;
        }

        public async Task<DbPacket> FetchContacts(string search, string what, string where)
        {
            var request = CreateRequest();

            request["Entity"] = "Company";
            request["Command"] = "Get";
            request["Timeout"] = $"{WaitTimeout}";
            // Limits the reply to at most 1000 rows, sorted by DisplayName.
            request["MaxRows"] = "1000";

            // The search term is matched through CompanyWord\Who.
            request[$"Filter\\CompanyWord\\Who"] = search;
            request["Sort\\DisplayName"] = "";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        public async Task<DbPacket> GetContact(string contactId)
        {
            var request = CreateRequest();

            request["Entity"] = "Company";
            request["Command"] = "Get";
            request["Filter\\Id"] = contactId;
            request["Fields\\All"] = "";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        public async Task<DbPacket> DeleteContact(string contactId)
        {
            var request = CreateRequest();

            request["Entity"] = "Company";
            request["Command"] = "Delete";
            request["Filter\\Id"] = contactId;

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        public async Task<DbPacket> CreateOrUpdateContact(string contactId = null, string contactName = null, string companyName = null, string contactType = null, string phone1 = null, string phone2 = null, 
            string phone3 = null, string address = null, string town = null, string postalCode = null, string web = null, string email = null, string notes = null)
        {
            var request = CreateRequest();

            request["Entity"] = "Company";
            // A null contactId creates a new contact. Any other value updates the contact with
            // that Id through the Set command.
            if (contactId == null) request["Command"] = "Create";
            else
            {
                request["Command"] = "Set";
                request["Filter\\Id"] = contactId;
            }

            // Every Values field is written even when its parameter is left at null, passed
            // through ToSafeString first.
            request["Values\\Contact"] = contactName.ToSafeString();
            request["Values\\Company"] = companyName.ToSafeString();
            request["Values\\Type"] = contactType.ToSafeString();
            request["Values\\Telephone\\Phone1"] = phone1.ToSafeString();
            request["Values\\Telephone\\Phone2"] = phone2.ToSafeString();
            request["Values\\Telephone\\Phone3"] = phone3.ToSafeString();
            request["Values\\Address\\Main\\Street"] = address.ToSafeString();
            request["Values\\Address\\Main\\Town"] = town.ToSafeString();
            request["Values\\Address\\Main\\PostalCode"] = postalCode.ToSafeString();
            request["Values\\Web"] = web.ToSafeString();
            request["Values\\Email"] = email.ToSafeString();
            request["Values\\Notes"] = notes.ToSafeString();

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        public async Task<DbPacket> GetMyUser()
        {
            // Like GetMyUserProfile, this needs Login to have set UserId.
            return await GetUser(this.UserId);
        }

        public async Task<DbPacket> GetUser(string id)
        {
            var request = CreateRequest();

            request["Entity"] = "User";
            request["Command"] = "Get";
            request["Filter\\Id"] = id;
            request["Fields\\All"] = "";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response.SubPacket("Entities\\Entity");
        }

        public async Task<DbPacket> FetchUserPeers()
        {
            var request = CreateRequest();

            request["Entity"] = "User";
            request["Command"] = "Get";
            request["Filter\\All"] = "";
            request["Fields"] = "";
            // Requests an explicit field list instead of Fields\All.
            request.SubPacket("Fields").CreatePackets(
                    "Id,CurrentTel,ShortName,Name,Department,ClassType,State,Hide,sp_User_Email,sp_User_Photo,sp_User_Disabled");
            // These three sp_ fields get an Expression attribute whose value is two single quotes.
            // It is set after CreatePackets so that SubPacket addresses the entries that list
            // created.
            request.SubPacket("Fields\\sp_User_Email").SetAttribute("Expression","''");
            request.SubPacket("Fields\\sp_User_Photo").SetAttribute("Expression","''");
            request.SubPacket("Fields\\sp_User_Disabled").SetAttribute("Expression","''");
            // ForceDb is sent as "1" here and in FetchDevicePeers.
            request["ForceDb"] = "1";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        public async Task<DbPacket> FetchDevicePeers()
        {
            var request = CreateRequest();

            request["Entity"] = "Device";
            request["Command"] = "Get";
            // Only devices whose ClassType is "DE" are requested.
            request["Filter\\ClassType"] = "DE";
            request["Fields"] = "";
            request.SubPacket("Fields").CreatePackets(
                    "Id,ShortName,Name,Department,ClassType,State,Hide,sp_Device_Photo");
            request.SubPacket("Fields\\sp_Device_Photo").SetAttribute("Expression","''");
            request["ForceDb"] = "1";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        public async Task<DbPacket> FetchPeer(string id)
        {
            var request = CreateRequest();

            request["Entity"] = "Device";
            request["Command"] = "Get";
            request["Filter\\Id"] = id;
            request["Fields\\All"] = "";
            var response = await ExecuteRequest(request, CancellationToken.None);

            return response.SubPacket("Entities\\Entity");
        }

        public async Task<DbPacket> GetPolicy(string id)
        {
            var request = CreateRequest();

            request["Entity"] = "Policy";
            request["Command"] = "Get";
            request["Filter\\Id"] = id;
            request["Fields\\All"] = "";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response.SubPacket("Entities\\Entity");
        }

        public async Task<DbPacket> GetEquipment(string id)
        {
            var request = CreateRequest();

            request["Entity"] = "Equipment";
            request["Command"] = "Get";
            request["Filter\\Id"] = id;
            request["Fields\\All"] = "";
            request["Fields\\Capabilities"] = "";
            request["Fields\\LocationArea\\All"] = "";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response.SubPacket("Entities\\Entity");
        }

        /// <summary>
        /// Sets up a connection monitor for a device's short name. The reply is awaited so that
        /// failures surface as exceptions, but it is not returned.
        /// </summary>
        public async Task MonitorCalls(string extension, string monitorRef)
        {
            var request = CreateRequest();

            request["Entity"] = "Connection";
            request["Command"] = "Monitor";
            request["MonitorId"] = monitorRef;
            request["Filter\\Device.ShortName"] = extension;
            request["Fields\\All"] = "";
            request["Fields\\Call\\All"] = "";
            request["InitialValues"] = "1";

            var response = await ExecuteRequest(request, CancellationToken.None);
        }

        public async Task<DbPacket> SendCommand(
            string deviceId, string sCommand, string connectionId,
            string n1 = "", string p1 = null,
            string n2 = "", string p2 = null,
            string n3 = "", string p3 = null,
            string n4 = "", string p4 = null)
        {
            var request = CreateRequest();

            // The command keeps its original case in the packet; only the switch compares it
            // uppercased.
            request["Command"] = sCommand;

            // Device-level commands are addressed to deviceId, and any other command is addressed
            // to connectionId. PING gets neither Entity nor Id. For example, "makecall" matches
            // MAKECALL and sends Entity DEVICE, while an unlisted command such as "Hold" sends
            // Entity CONNECTION.
            switch (sCommand.ToUpper())
            {
                case "MAKECALL":
                case "FASTCALL":
                case "FEATURE":
                case "RESET":
                case "PICKUP":
                case "AGENTLOGIN":
                case "AGENTLOGOUT":
                case "AGENTSTATE":
                    request["Entity"] = "DEVICE";
                    request["Id"] = deviceId;
                    break;
                case "PING":
                    break;
                default:
                    request["Entity"] = "CONNECTION";
                    request["Id"] = connectionId;
                    break;
            }

            // Up to four extra name/value pairs are added. An empty name, the default, skips its
            // pair, and the names must not be null because Length is read.
            if (n1.Length>0) request[n1] = p1;
            if (n2.Length>0) request[n2] = p2;
            if (n3.Length>0) request[n3] = p3;
            if (n4.Length>0) request[n4] = p4;

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        public async Task<DbPacket> FetchCallHistory(string deviceId, int page)
        {
            var request = CreateRequest();

            request["Entity"] = "ConnectionHistory";
            request["Command"] = "Get";
            request["Filter\\DeviceId"] = deviceId;
            request["Fields\\Id"] = "";
            request["Fields\\Start"] = "";
            request["Fields\\Direction"] = "";
            request["Fields\\DurationTotal"] = "";
            request["Fields\\ContactTel"] = "";
            request["Fields\\CallHistoryId"] = "";
            request["Fields\\CallerContact\\Id"] = "";
            request["Fields\\CallerContact\\Name"] = "";
            request["Fields\\CallerContact\\ClassType"] = "";
            request["Fields\\CallerContact\\ForeignId"] = "";
            request["Fields\\CalledContact\\Id"] = "";
            request["Fields\\CalledContact\\Name"] = "";
            request["Fields\\CalledContact\\ClassType"] = "";
            request["Fields\\CalledContact\\ForeignId"] = "";
            request["Fields\\CallHistory\\CallerTel"] = "";
            request["Fields\\CallHistory\\CalledTel"] = "";
            request["Fields\\CallHistory\\Missed"] = "";
            request["Fields\\CallHistory\\Recorded"] = "";
            request["Fields\\CallHistory\\Trunk"] = "";
            request["Fields\\CallHistory\\DurationTotal"] = "";
            request["Sort\\Start"] = "";
            // Sorting by Start in descending order puts the newest calls first.
            request.SubPacket("Sort\\Start").SetAttribute("Order", "desc");
            // Pages are HistoryRows (50) rows long, and page selects which one. For example, page
            // 2 asks the server for the second block of 50.
            request["MaxRows"] = HistoryRows.ToString();
            request["PageNo"] = page.ToString();
            request["Timeout"] = WaitTimeout.ToString();

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        private const int HistoryRows = 50;


        public async Task<DbPacket> UnmonitorPeer(string peerId)
        {
            var request = CreateRequest();

            request["Command"] = "MonitorEnd";
            request["MonitorId"] = $"{PeerMonitorId}:{peerId}";

            var response = await ExecuteRequest(request, CancellationToken.None);

            return response;
        }

        /// <summary>
        /// Hashes the UTF-16LE bytes of the text plus one extra zero byte with MD5, and returns 32
        /// uppercase hex digits. For "ab", the 4 bytes grow to 5 before hashing, and the 16-byte
        /// digest becomes 32 characters. Empty input returns an empty string without hashing.
        /// </summary>
        private string EncodeHash(string sText)
        {
            if (sText.Length == 0) return "";
            else
            {
                var md5 = new MD5CryptoServiceProvider();
                var textBuff = Encoding.Unicode.GetBytes(sText);
                // Array.Resize pads with a zero byte, so the hash covers one byte more than the
                // encoded text.
                Array.Resize<byte>(ref textBuff, textBuff.Length + 1);
                var baHash = md5.ComputeHash(textBuff);
                var sHash = new StringBuilder();
                for (var i = 0; i <= baHash.Length - 1; i++)
                {
                    sHash.Append(baHash[i].ToString("X2"));
                }
                return sHash.ToString();
            }
        }

        public async Task<DbPacket> ExecuteRequest(DbPacket request, CancellationToken ct)
        {
            var tcs = await SendRequest(request);
            // Waits for the reply completed by OnDocument, passing WaitTimeout and ct to
            // GetResultWithin. A failure result arrives here as the UcException set by OnDocument.
            var response = await tcs.Task.GetResultWithin(WaitTimeout, ct);

            return response;
        }

        private async Task<TaskCompletionSource<DbPacket>> SendRequest(DbPacket command)
        {
            // The reply is matched back by this id, so the packet must have come from
            // CreateRequest or carry its own unique RequestId.
            var requestId = command["RequestId"];
            // Continuations run asynchronously so that code awaiting the reply does not run inside
            // the receive loop's SetResult call.
            var tcs = new TaskCompletionSource<DbPacket>(TaskCreationOptions.RunContinuationsAsynchronously);

            // Registered before sending, so a reply that arrives very quickly still finds its
            // entry.
            _pendingRequests.TryAdd(requestId, tcs);

            try
            {
                var data = Encoding.UTF8.GetBytes(command.OuterXml);
                await SendBuffer(data);
            }
            catch (System.Exception)
            {
                // On a send failure, the entry is removed so that no waiter is left for a reply
                // that will never come.
                _pendingRequests.TryRemove(requestId, out _);
                throw;
            }

            return tcs;
        }

        public static DbPacket CreateRequest()
        {
            // The "N" format gives 32 hex digits without hyphens.
            var requestId = Guid.NewGuid().ToString("N");
            var request = new DbPacket("Packet");

            request.SetValue("RequestId", requestId, false);

            return request;
        }

        private async Task SendBuffer(byte[] bytes)
        {
            // Throws InvalidOperationException if Connect has not run or Disconnect has cleared
            // the stream.
            CheckStreamOrThrow();

            await this.Stream.WriteAsync(bytes, 0, bytes.Length);
            // Flushing pushes the request out right away, before Sent is raised.
            await this.Stream.FlushAsync();

            Sent?.Invoke(this, new UcDataEventArgs(bytes));
        }

        private void CheckStreamOrThrow()
        {
            if (Stream == null) throw new InvalidOperationException("Stream == null!");
        }

        public async Task Disconnect()
        {
            try
            {
                // Stops the read loop before closing the stream, so the loop is not left reading a
                // disposed stream.
                if (_readingTask != null)
                {
                    await _readingTask.CancelAndWait();
                    _readingTask.Dispose();
                    _readingTask = null;
                }
            }
            catch
            {

            }
            finally
            {
                Stream?.Dispose();
                TcpClient?.Dispose();
                // The properties are cleared so that later sends fail in CheckStreamOrThrow and a
                // new Connect starts fresh.
                Stream = null;
                TcpClient = null;
            }
        }

        public async Task Connect()
        {
            // Both the reader and the decoder are reset before connecting, so no partial document
            // or character from a previous session mixes into the new one.
            _continuousXmlReader.Reset();
            _utf8Decoder.Reset();

            var factory = TcpClientFactory.Default;
            // Gives up connecting after 10 seconds. The factory returns the client and its stream
            // as a tuple.
            var res = await factory.Connect(Host, Port, TimeSpan.FromSeconds(10));

            TcpClient = res.Item1;
            Stream = res.Item2;

            // The loop is started only after Stream is assigned, because the lambda reads Stream
            // when the task runs.
            _readingTask = RunningTask.Start(ct => Stream.ReadForeverAsync(ct, OnDataAsync));
        }

        private void OnDocument(System.Xml.XmlDocument xd)
        {
            // Converts the XmlDocument into a DbPacket by reparsing its outer XML.
            var pack = new DbPacket(System.Xml.Linq.XElement.Parse(xd.OuterXml));

            var requestId = pack["RequestId"];

            // TryRemove both finds and unregisters the waiter, so each reply completes its request
            // at most once.
            if (_pendingRequests.TryRemove(requestId, out var tcs))
            {
                var result = pack["Result"];
                // A "pending" result counts as success just like "success", and the comparison
                // ignores case.
                var success = result.Equals("success", StringComparison.OrdinalIgnoreCase) ||
                              result.Equals("pending", StringComparison.OrdinalIgnoreCase);
                if (success)
                    tcs.SetResult(pack);
                else
                    tcs.SetException(new UcException(pack.GetString("Description", pack["ErrorCode"]), pack));
            }
            else
            {
                Packet?.Invoke(this, new UcPacketEventArgs(pack));
            }
        }

        private Task OnDataAsync(byte[] bytes, int bytesRead)
        {
            // The copy holds exactly bytesRead bytes, so Received subscribers and the decoder see
            // only the bytes of this read.
            var bytesDup = new byte[bytesRead];

            Array.Copy(bytes, bytesDup, bytesRead);

            Received?.Invoke(this, new UcDataEventArgs(bytesDup));

            // GetMaxCharCount sizes the buffer for the worst case, so GetChars never runs out of
            // room.
            var chars = new char[Encoding.UTF8.GetMaxCharCount(bytesRead)];
            var charCount = _utf8Decoder.GetChars(bytesDup, 0, bytesRead, chars, 0);
            var str = new string(chars, 0, charCount);

            // A single read can yield zero, one or several documents, and each is handled in
            // order.
            foreach (var xd in _continuousXmlReader.Append(str)) OnDocument(xd);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike Disconnect, this cancels the read loop without waiting for it to end, and leaves
        /// the properties set.
        /// </summary>
        public void Dispose()
        {
            _readingTask?.Cancel();
            _readingTask?.Dispose();
            TcpClient?.Dispose();
            Stream?.Dispose();
        }
    }
}
