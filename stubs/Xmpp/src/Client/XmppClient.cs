// Stand-in for XMPPEngineer.Client.XmppClient (vendor XMPP library): sign-in, presence, roster, vCard avatars and ping
// of one account, on the stream of XmppCore.
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Threading.Tasks;
using System.Xml.Linq;
using XMPPEngineer.Core;
using XMPPEngineer.Extensions;
using XMPPEngineer.Im;

namespace XMPPEngineer.Client
{
    public class XmppClient : IDisposable
    {
        [Flags]
        public enum AvailableExtensions
        {
            None = 0
        }

        private static readonly XNamespace Client = "jabber:client";
        private static readonly XNamespace Roster = "jabber:iq:roster";
        private static readonly XNamespace VCard = "vcard-temp";
        private readonly string _username;
        private readonly string _password;
        private readonly XmppCore _core;

        public XmppClient(string hostname, string username, string password, AvailableExtensions extensions, int port = 5222, bool tls = true,
            RemoteCertificateValidationCallback validate = null)
        {
            _username = username;
            _password = password;
            _core = new XmppCore(hostname, port, tls, validate);
            Im = new XmppIm(_core);
        }

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event EventHandler<AvatarChangedEventArgs> AvatarChanged;
        public event EventHandler<MoodChangedEventArgs> MoodChanged;
        public event EventHandler<ActivityChangedEventArgs> ActivityChanged;

        public XmppIm Im { get; }

        public SubscriptionRequest SubscriptionRequest { get; set; }

        public bool Connected => _core.Connected;

        public Jid Jid { get; private set; }

        // The signed-in user's bare address (node@domain).
        public string Me => Jid.Node + "@" + Jid.Domain;

        // Signs in, binds the resource and sends the initial presence.
        public void Connect(string resource)
        {
            _core.Stanza += OnStanza;
            _core.Connect(_username, _password, resource);
            Jid = new Jid(_core.Jid);
            _core.Send("<presence/>");
        }

        private void OnStanza(XElement stanza)
        {
            var from = (string)stanza.Attribute("from");
            var type = (string)stanza.Attribute("type");
            if (stanza.Name.LocalName == "iq" && (type == "get" || type == "set"))
            {
                var known = stanza.Element(Roster + "query") != null || stanza.Element((XNamespace)"urn:xmpp:ping" + "ping") != null;
                var reply = new XElement(Client + "iq", new XAttribute("type", known ? "result" : "error"), new XAttribute("id", (string)stanza.Attribute("id")));
                if (from != null)
                    reply.Add(new XAttribute("to", from));
                if (!known)
                    reply.Add(new XElement(Client + "error", new XAttribute("type", "cancel"), new XElement((XNamespace)"urn:ietf:params:xml:ns:xmpp-stanzas" + "service-unavailable")));
                _core.Send(reply.ToString(SaveOptions.DisableFormatting));
            }
            else if (stanza.Name.LocalName == "presence" && from != null)
            {
                if (type == "subscribe")
                {
                    var allow = SubscriptionRequest?.Invoke(new Jid(from)) ?? false;
                    _core.Send(new XElement(Client + "presence", new XAttribute("to", from), new XAttribute("type", allow ? "subscribed" : "unsubscribed")).ToString(SaveOptions.DisableFormatting));
                }
                else if (type == null || type == "unavailable")
                {
                    var show = (string)stanza.Element(Client + "show");
                    var availability = type == "unavailable" ? Availability.Offline
                        : show == "away" ? Availability.Away : show == "dnd" ? Availability.Dnd : show == "xa" ? Availability.ExtendedAway
                        : show == "chat" ? Availability.Chat : Availability.Online;
                    StatusChanged?.Invoke(this, new StatusEventArgs(new Jid(from), new Status(availability, (string)stanza.Element(Client + "status"))));
                    if (stanza.Element((XNamespace)"vcard-temp:x:update" + "x") != null)
                        AvatarChanged?.Invoke(this, new AvatarChangedEventArgs(new Jid(from)));
                }
            }
        }

        public Task SetStatusAsync(Availability availability, string message)
        {
            var show = availability == Availability.Away ? "away" : availability == Availability.Dnd ? "dnd" : availability == Availability.ExtendedAway ? "xa"
                : availability == Availability.Chat ? "chat" : null;
            var presence = new XElement(Client + "presence");
            if (availability == Availability.Offline)
                presence.Add(new XAttribute("type", "unavailable"));
            if (show != null)
                presence.Add(new XElement(Client + "show", show));
            if (!string.IsNullOrEmpty(message))
                presence.Add(new XElement(Client + "status", message));
            _core.Send(presence.ToString(SaveOptions.DisableFormatting));
            return Task.CompletedTask;
        }

        public async Task<RosterItem[]> GetRosterAsync()
        {
            var result = await _core.IqRequest("get", null, new XElement(Roster + "query"));
            return result.Descendants(Roster + "item").Select(i => new RosterItem(new Jid((string)i.Attribute("jid")), (string)i.Attribute("name"))).ToArray();
        }

        // Adds the contact to the roster and asks for its presence.
        public async Task AddContactAsync(Jid jid)
        {
            await _core.IqRequest("set", null, new XElement(Roster + "query", new XElement(Roster + "item", new XAttribute("jid", jid.ToString()))));
            _core.Send(new XElement(Client + "presence", new XAttribute("to", jid.ToString()), new XAttribute("type", "subscribe")).ToString(SaveOptions.DisableFormatting));
        }

        // The contact's vCard (an empty one where it has none).
        public async Task<XElement> GetvCardAsync(string jid)
        {
            try
            {
                var result = await _core.IqRequest("get", jid, new XElement(VCard + "vCard"));
                return result.Element(VCard + "vCard") ?? new XElement(VCard + "vCard");
            }
            catch (IOException e) when (e.Message.EndsWith("item-not-found"))
            {
                return new XElement(VCard + "vCard");
            }
        }

        // Puts the image into the user's own vCard as its photo.
        public async Task SetvCardAvatarAsync(Stream stream, string mimeType)
        {
            var vCard = await GetvCardAsync(null);
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            vCard.Element(VCard + "PHOTO")?.Remove();
            vCard.Add(new XElement(VCard + "PHOTO", new XElement(VCard + "TYPE", mimeType), new XElement(VCard + "BINVAL", Convert.ToBase64String(buffer.ToArray()))));
            await _core.IqRequest("set", null, vCard);
        }

        public Task PingAsync(string jid) => _core.IqRequest("get", jid, new XElement((XNamespace)"urn:xmpp:ping" + "ping"));

        public void Dispose()
        {
            _core.Dispose();
        }
    }
}
