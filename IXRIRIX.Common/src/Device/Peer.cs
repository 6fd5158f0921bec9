/*
 * Represents one peer device of a contact, identified by its host id, and carries that contact,
 * optional IM and email addresses and optional extra fields. Its status, monitoring and profile
 * calls all forward to the owning IPeerFeature and pass the peer itself. Equality and hashing use
 * only Id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Device
{
    // Uniquely identifies a peer device of a meta user (contact).
    public sealed class Peer
    {
        /// <summary>
        /// Forwards to the constructor, so peers made here always have IsStatic false and
        /// ExtraFields null.
        /// </summary>
        [System.Obsolete]
        public static Peer Create(IPeerFeature parent, string hostId, Contact contact, string imAddress = null, string emailAddress = null)
        {
            return new Peer(parent, hostId, contact, imAddress, emailAddress);
        }

        public Peer(IPeerFeature parent, string hostId, Contact contact, string? imAddress = null, string? emailAddress = null, bool isStatic = false, Dictionary<string, string>? extraFields = null)
        {
            Parent = parent;
            Id = hostId;
            Contact = contact;
            ImAddress = imAddress;
            EmailAddress = emailAddress;
            IsStatic = isStatic;
            ExtraFields = extraFields;
        }

        public Dictionary<string, string>? ExtraFields { get; }

        public Contact Contact { get; }
        public string? ImAddress { get; }
        public string? EmailAddress { get; }
        public bool IsStatic { get; }

        public string Id { get; }

        public IPeerFeature Parent { get; }

        public override bool Equals(object? obj)
        {
            // Only Id is compared, so two peers with the same Id but a different Contact,
            // addresses or Parent are equal, for example when used as dictionary keys or in sets.
            return obj is Peer other && other.Id.Equals(Id);
        }

        /// <summary>
        /// Hashes Id alone so that it stays consistent with Equals.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();

        [VerboseDescription]
        public override string ToString()
        {
            // Builds text such as "abc: " followed by the contact's verbose description.
            return Id + ": " + Contact.VerboseDescription();
        }

        public Task<PeerStatus> CheckStatus()
        {
            return Parent.CheckPeerStatus(this);
        }

        public Task Monitor(bool increment = true)
        {
            return Parent.Monitor(this, increment);
        }

        public Task Unmonitor(UnmonitorKind unmonitorKind = UnmonitorKind.Soft)
        {
            return Parent.Unmonitor(this, unmonitorKind);
        }

        public Task<PeerProfile> FetchProfile()
        {
            return Parent.FetchPeerProfile(this);
        }
    }
}
