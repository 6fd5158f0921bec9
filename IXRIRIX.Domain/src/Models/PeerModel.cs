using System;
using System.Collections.Generic;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Domain.Models
{
    // A fetched peer as kept in the peer cache.
    [Serializable]
    public class PeerModel
    {
        public PeerModel()
        {
        }

        public PeerModel(Peer peer)
        {
            Id = peer.Id;
            Contact = ContactModel.FromContact(peer.Contact);
            ImAddress = peer.ImAddress;
            EmailAddress = peer.EmailAddress;
            IsStatic = peer.IsStatic;
            ExtraFields = peer.ExtraFields;
        }

        public PeerModel(PeerHubPeerModel peer)
        {
            Id = peer.Id;
            Contact = peer.Contact;
            ImAddress = peer.ImAddress;
            EmailAddress = peer.EmailAddress;
            IsStatic = peer.IsStatic;
            ExtraFields = peer.ExtraFields;
        }

        public string Id { get; set; }
        public ContactModel Contact { get; set; }
        public string ImAddress { get; set; }
        public string EmailAddress { get; set; }
        public bool IsStatic { get; set; }
        public Dictionary<string, string> ExtraFields { get; set; }

        public PeerHubPeerModel ToPeerHubPeerModel()
        {
            return new PeerHubPeerModel(Id, Contact, ImAddress, EmailAddress, IsStatic, ExtraFields);
        }
    }
}
