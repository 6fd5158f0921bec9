using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Domain.Models
{
    // A peer as the presence list shows it, independent of the device it came from.
    [Serializable]
    public class PeerHubPeerModel : ISearchable
    {
        public static PeerHubPeerModel FromPeer(Peer peer)
        {
            return peer == null ? null : new PeerModel(peer).ToPeerHubPeerModel();
        }

        [JsonConstructor]
        public PeerHubPeerModel(string id, ContactModel contact, string imAddress = null, string emailAddress = null, bool isStatic = false, Dictionary<string, string> extraFields = null)
        {
            Id = id;
            Contact = contact;
            ImAddress = imAddress;
            EmailAddress = emailAddress;
            IsStatic = isStatic;
            ExtraFields = extraFields;
        }

        public string Id { get; }
        public ContactModel Contact { get; }
        public string ImAddress { get; }
        public string ImAddressOrThrow => string.IsNullOrEmpty(ImAddress) ? throw new InvalidOperationException("Peer " + Id + " has no IM address") : ImAddress;
        public string EmailAddress { get; }
        public bool IsStatic { get; }
        public Dictionary<string, string> ExtraFields { get; }

        public Peer ToPeer(IPeerFeature feature)
        {
            var c = Contact;
            var info = new ContactInfo(c?.DialString, c?.DisplayName)
            {
                FirstName = c?.FirstName,
                LastName = c?.LastName,
                InternalInfo = c == null || !c.IsInternal ? null : new ContactInfo.InternalContactInfo
                {
                    ImAddress = ImAddress, Department = c.Department, JobTitle = c.JobTitle, Mobile = c.Mobile, Type = c.InternalContactType,
                    Ddi = c.Ddi, Email = c.Email, GroupId = c.GroupId, Location = c.Location
                }
            };
            return new Peer(feature, Id, IXRIRIX.Common.Contacts.Contact.Create(info), ImAddress, EmailAddress, IsStatic, ExtraFields);
        }

        public Task Monitor(PeerHub hub) => hub.Monitor(this);

        public Task Unmonitor(PeerHub hub) => hub.Unmonitor(this);

        [JsonIgnore]
        public IEnumerable<string> EmailsIndex => new[] { Contact?.Email, EmailAddress }.WhereIsNotNullOrEmpty();
        [JsonIgnore]
        public IEnumerable<string> TelephonesIndex => new[] { Contact?.DialString, Contact?.DisplayTel, Contact?.Mobile, Contact?.Ddi }.WhereIsNotNullOrEmpty();
        [JsonIgnore]
        public IEnumerable<string> NamesIndex => new[] { Contact?.DisplayName, Contact?.FirstName, Contact?.LastName }.WhereIsNotNullOrEmpty();
        [JsonIgnore]
        public IEnumerable<string> PlacesIndex => new[] { Contact?.Location, Contact?.Department }.WhereIsNotNullOrEmpty();
        [JsonIgnore]
        public IEnumerable<string> OthersIndex => new[] { ImAddress, Contact?.JobTitle }.WhereIsNotNullOrEmpty();

        public override string ToString() => $"{Id}: {Contact?.DisplayName}";
    }
}
