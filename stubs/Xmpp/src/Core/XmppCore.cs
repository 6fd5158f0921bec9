// Stand-in for XMPPEngineer.Core.XmppCore (vendor XMPP library): one client stream (RFC 6120): STARTTLS where the server
// offers it, SASL PLAIN, resource binding, then a reader thread that answers iq requests and hands on the other stanzas.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace XMPPEngineer.Core
{
    public class XmppCore : IDisposable
    {
        public class TraceEventArgs : EventArgs
        {
            public TraceEventArgs(string xml)
            {
                Xml = xml;
            }

            public string Xml { get; }
        }

        private static readonly XNamespace Client = "jabber:client";
        private readonly string _host;
        private readonly int _port;
        private readonly bool _tls;
        private readonly RemoteCertificateValidationCallback _validate;
        private readonly ConcurrentDictionary<string, TaskCompletionSource<XElement>> _pending = new ConcurrentDictionary<string, TaskCompletionSource<XElement>>();
        private readonly object _writeLock = new object();
        private TcpClient _tcp;
        private Stream _stream;
        private XmlReader _reader;

        public XmppCore(string host, int port, bool tls, RemoteCertificateValidationCallback validate)
        {
            _host = host;
            _port = port;
            _tls = tls;
            _validate = validate;
        }

        public event EventHandler<TraceEventArgs> Sent;
        public event EventHandler<TraceEventArgs> Received;
        internal event Action<XElement> Stanza;

        public bool Connected { get; private set; }

        public string Jid { get; private set; }

        internal void Connect(string username, string password, string resource)
        {
            _tcp = new TcpClient(_host, _port);
            _stream = _tcp.GetStream();
            var features = OpenStream();
            if (_tls && features.Elements().Any(e => e.Name.LocalName == "starttls"))
            {
                Send("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>");
                if (ReadElement().Name.LocalName != "proceed")
                    throw new AuthenticationException("The server refused TLS.");
                var ssl = new SslStream(_stream, false, _validate);
                ssl.AuthenticateAsClient(_host);
                _stream = ssl;
                OpenStream();
            }
            var plain = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + username + "\0" + password));
            Send("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + plain + "</auth>");
            var auth = ReadElement();
            if (auth.Name.LocalName != "success")
                throw new AuthenticationException("Authentication failed: " + auth.Elements().FirstOrDefault()?.Name.LocalName);
            OpenStream();
            Send(new XElement(Client + "iq", new XAttribute("type", "set"), new XAttribute("id", "bind"),
                new XElement((XNamespace)"urn:ietf:params:xml:ns:xmpp-bind" + "bind", new XElement((XNamespace)"urn:ietf:params:xml:ns:xmpp-bind" + "resource", resource))).ToString());
            var bound = ReadElement();
            Jid = bound.Descendants().FirstOrDefault(e => e.Name.LocalName == "jid")?.Value ?? throw new IOException("Resource binding failed.");
            Connected = true;
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        private XElement OpenStream()
        {
            Send("<?xml version='1.0'?><stream:stream to='" + _host + "' version='1.0' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams'>");
            _reader = XmlReader.Create(_stream, new XmlReaderSettings { CloseInput = false, IgnoreWhitespace = true });
            while (_reader.Read() && !(_reader.NodeType == XmlNodeType.Element && _reader.LocalName == "stream"))
            {
            }
            return ReadElement();
        }

        private XElement ReadElement()
        {
            while (_reader.Read())
            {
                if (_reader.NodeType == XmlNodeType.Element)
                {
                    // A subtree reader stops at the element's end (ReadFrom would wait for the next stanza).
                    XElement element;
                    using (var subtree = _reader.ReadSubtree())
                        element = XElement.Load(subtree);
                    Received?.Invoke(this, new TraceEventArgs(element.ToString()));
                    return element;
                }
                if (_reader.NodeType == XmlNodeType.EndElement)
                    break;
            }
            throw new IOException("The server closed the stream.");
        }

        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    var stanza = ReadElement();
                    var id = (string)stanza.Attribute("id");
                    var type = (string)stanza.Attribute("type");
                    if (stanza.Name.LocalName == "iq" && (type == "result" || type == "error") && id != null && _pending.TryRemove(id, out var tcs))
                    {
                        if (type == "error")
                            tcs.TrySetException(new IOException("XMPP error: " + stanza.Element(Client + "error")?.Elements().FirstOrDefault()?.Name.LocalName));
                        else
                            tcs.TrySetResult(stanza);
                    }
                    else
                    {
                        Stanza?.Invoke(stanza);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Connected = false;
                foreach (var tcs in _pending.Values)
                    tcs.TrySetException(new IOException("The connection was closed."));
            }
        }

        internal void Send(string xml)
        {
            var bytes = Encoding.UTF8.GetBytes(xml);
            lock (_writeLock)
            {
                _stream.Write(bytes, 0, bytes.Length);
                _stream.Flush();
            }
            Sent?.Invoke(this, new TraceEventArgs(xml));
        }

        // Sends an iq request and completes with the server's result stanza.
        internal Task<XElement> IqRequest(string type, string to, XElement payload)
        {
            var id = Guid.NewGuid().ToString("N");
            var tcs = new TaskCompletionSource<XElement>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[id] = tcs;
            var iq = new XElement(Client + "iq", new XAttribute("type", type), new XAttribute("id", id), payload);
            if (to != null)
                iq.Add(new XAttribute("to", to));
            Send(iq.ToString(SaveOptions.DisableFormatting));
            return tcs.Task;
        }

        public void Dispose()
        {
            try
            {
                if (Connected)
                    Send("</stream:stream>");
            }
            catch (IOException)
            {
            }
            Connected = false;
            _tcp?.Close();
        }
    }
}
