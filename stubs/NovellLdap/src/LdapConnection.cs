// Stand-in for Novell.Directory.Ldap.NETStandard's LdapConnection: speaks LDAP v3 (RFC 4511) itself over TCP (TLS for
// ldaps): simple bind, search with request/response controls, unbind. Mono's own Novell.Directory.Ldap stops its reader
// thread with Thread.Abort on disconnect, which crashes the Mono runtime now and then, so it is not handed on to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading.Tasks;
using Novell.Directory.Ldap.Controls;

namespace Novell.Directory.Ldap
{
    public class LdapConnection : IDisposable
    {
        public const int Ldap_V3 = 3;

        private static readonly Dictionary<int, string> ResultNames = new Dictionary<int, string>
        {
            [1] = "Operations Error", [2] = "Protocol Error", [3] = "Time Limit Exceeded", [4] = "Size Limit Exceeded",
            [32] = "No Such Object", [34] = "Invalid DN Syntax", [48] = "Inappropriate Authentication",
            [49] = "Invalid Credentials", [50] = "Insufficient Access Rights", [51] = "Busy", [52] = "Unavailable",
            [53] = "Unwilling To Perform", [81] = "Server Down", [87] = "Filter Error",
        };

        private readonly LdapConnectionOptions _options;
        private TcpClient _tcp;
        private Stream _stream;
        private int _messageId;

        public LdapConnection(LdapConnectionOptions options)
        {
            _options = options;
        }

        public int ConnectionTimeout { get; set; }

        public bool Connected => _tcp?.Connected == true;

        public bool Bound { get; private set; }

        public string Host { get; private set; }

        public int Port { get; private set; }

        public bool SecureSocketLayer => _options.Ssl;

        public bool Tls => false;

        public int ProtocolVersion { get; private set; }

        public string AuthenticationDn { get; private set; }

        public async Task ConnectAsync(string host, int port)
        {
            Host = host;
            Port = port;
            _tcp = new TcpClient();
            var connect = _tcp.ConnectAsync(host, port);
            if (ConnectionTimeout > 0 && await Task.WhenAny(connect, Task.Delay(ConnectionTimeout)).ConfigureAwait(false) != connect)
            {
                _tcp.Close();
                throw new LdapException($"Timed out connecting to {host}:{port}.", 81, null, null);
            }
            await connect.ConfigureAwait(false);
            _stream = _tcp.GetStream();
            if (_options.Ssl)
            {
                var ssl = _options.CertificateValidation == null ? new SslStream(_stream) : new SslStream(_stream, false, _options.CertificateValidation);
                await ssl.AuthenticateAsClientAsync(host).ConfigureAwait(false);
                _stream = ssl;
            }
        }

        public async Task BindAsync(int version, string dn, string password)
        {
            var response = await Request(Ber.Element(0x60, Ber.Int(version), Ber.Str(dn), Ber.Str(password, 0x80)), 0x61).ConfigureAwait(false);
            Check(response.Last().Op);
            ProtocolVersion = version;
            AuthenticationDn = dn;
            Bound = !string.IsNullOrEmpty(dn);
        }

        public async Task<LdapSearchResults> SearchAsync(string @base, int scope, string filter, string[] attrs, bool typesOnly, LdapSearchConstraints constraints)
        {
            var request = Ber.Element(0x63, Ber.Str(@base), Ber.Int(scope, 0x0A), Ber.Int(0, 0x0A), Ber.Int(0),
                Ber.Int((constraints?.TimeLimit ?? 0) / 1000), Ber.Element(0x01, new[] { (byte)(typesOnly ? 0xFF : 0) }),
                Ber.Filter(filter), Ber.Element(0x30, (attrs ?? new string[0]).Select(a => Ber.Str(a)).ToArray()));
            var controls = (constraints?.Controls ?? new LdapControl[0]).Select(c => Ber.Element(0x30, Ber.Str(c.Id),
                c.Critical ? Ber.Element(0x01, new byte[] { 0xFF }) : new byte[0], c.Value == null ? new byte[0] : Ber.Element(0x04, c.Value))).ToArray();
            var messages = await Request(request, 0x65, controls.Length > 0 ? Ber.Element(0xA0, controls) : null).ConfigureAwait(false);
            var done = messages.Last();
            Check(done.Op);
            var entries = messages.Where(m => m.Op.Tag == 0x64).Select(m =>
            {
                var parts = Ber.Items(m.Op.Contents);
                var attributes = new LdapAttributeSet();
                foreach (var attribute in Ber.Items(parts[1].Contents).Select(a => Ber.Items(a.Contents)))
                {
                    var name = Ber.ToStr(attribute[0].Contents);
                    attributes[name] = new LdapAttribute(name, Ber.Items(attribute[1].Contents).Select(v => v.Contents).ToArray());
                }
                return new LdapEntry(Ber.ToStr(parts[0].Contents), attributes);
            }).ToArray();
            var responseControls = done.Controls == null ? new LdapControl[0] : Ber.Items(done.Controls).Select(c =>
            {
                var parts = Ber.Items(c.Contents);
                var oid = Ber.ToStr(parts[0].Contents);
                var critical = parts.Any(p => p.Tag == 0x01 && p.Contents[0] != 0);
                var value = parts.Skip(1).Where(p => p.Tag == 0x04).Select(p => p.Contents).FirstOrDefault();
                return oid == SimplePagedResultsControl.PagedResultsOid ? new SimplePagedResultsControl(oid, critical, value) : new LdapControl(oid, critical, value);
            }).ToArray();
            return new LdapSearchResults(entries, responseControls);
        }

        public void Disconnect()
        {
            try
            {
                var unbind = Ber.Element(0x30, Ber.Int(++_messageId), Ber.Element(0x42, new byte[0]));
                _stream?.Write(unbind, 0, unbind.Length);
            }
            catch (IOException)
            {
            }
            _stream?.Dispose();
            _tcp?.Close();
            _stream = null;
            Bound = false;
        }

        public void Dispose()
        {
            if (Connected)
                Disconnect();
        }

        // Sends one request and reads the server's messages for it up to the one whose operation has the final tag.
        private async Task<List<(int Tag, byte[] Contents)[]>> RequestRaw(byte[] op, int finalTag, byte[] controls)
        {
            if (_stream == null)
                throw new LdapException("Not connected to an LDAP server.", 81, null, null);
            var id = ++_messageId;
            var message = Ber.Element(0x30, Ber.Int(id), op, controls ?? new byte[0]);
            await _stream.WriteAsync(message, 0, message.Length).ConfigureAwait(false);
            var received = new List<(int, byte[])[]>();
            while (true)
            {
                var parts = Ber.Items(await Ber.Read(_stream).ConfigureAwait(false)).ToArray();
                if (Ber.ToInt(parts[0].Contents) != id)
                    continue;
                received.Add(parts);
                if (parts[1].Tag == finalTag)
                    return received;
            }
        }

        private async Task<List<((int Tag, byte[] Contents) Op, byte[] Controls)>> Request(byte[] op, int finalTag, byte[] controls = null) =>
            (await RequestRaw(op, finalTag, controls).ConfigureAwait(false))
                .Select(p => (p[1], p.Length > 2 && p[2].Tag == 0xA0 ? p[2].Contents : null)).ToList();

        // An LDAPResult (result code, matched DN, diagnostic message) that is not success becomes an LdapException.
        private static void Check((int Tag, byte[] Contents) result)
        {
            var parts = Ber.Items(result.Contents);
            var code = Ber.ToInt(parts[0].Contents);
            if (code == 0)
                return;
            var diagnostic = Ber.ToStr(parts[2].Contents);
            var name = ResultNames.TryGetValue(code, out var n) ? n : "LDAP error " + code;
            throw new LdapException(name, code, diagnostic.Length > 0 ? diagnostic : null, null);
        }
    }
}
