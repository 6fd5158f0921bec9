/*
 * Tracks a watched peer. It copies identity and contact fields from a Peer and keeps live state in
 * an ActiveBundle whose keys are the BundleValues names. A counter marks when the peer is no
 * longer wanted, and Attach, Detach and MakeInvalid set flags and write an Availability entry into
 * the bundle. ToPeer rebuilds a Peer from the copied fields, and equality and hashing use Id
 * alone.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.Device
{
    public class MonitoredPeer
    {
        public MonitoredPeer(Peer peer)
        {
            this.Id = peer.Id;
            this.Contact = peer.Contact;
            this.Parent = peer.Parent;
            // Live state store; entries are written through UpdateFrom with a dictionary keyed by
            // BundleValues names, as Detach and MakeInvalid do.
            this.Info = new ActiveBundle(this);
            this.ImAddress = peer.ImAddress;
            this.EmailAddress = peer.EmailAddress;
            // Only the reference is assigned, so this dictionary is the same instance as the
            // source peer's.
            this.ExtraFields = peer.ExtraFields;
            this.IsStatic = peer.IsStatic;
        }

        /// <summary>
        /// Starts at 1. IsUnwanted is true only while the counter equals exactly 0, so a negative
        /// value does not count as unwanted.
        /// </summary>
        public int Counter { get; set; } = 1;
        public Dictionary<string, string> ExtraFields { get; }
        public bool IsStatic { get; }
        public ActiveBundle Info { get; }
        public string Id { get; }
        public string ImAddress { get; }
        public string EmailAddress { get; }

        /// <summary>
        /// The parent with whom this is associated.
        /// </summary>
        public IPeerFeature Parent { get; }

        /// <summary>
        /// Gets the local contact.
        /// </summary>
        public Contact Contact { get; }

        public bool IsDetached { get; private set; }
        public bool IsInvalid { get; private set; }
        public bool IsUnwanted => Counter == 0;

        /// <summary>
        /// Fires when the profile has changed.
        /// </summary>
        public event EventHandler ProfileChanged;

        public override string ToString()
        {
            return Id;
        }

        /// <summary>
        /// Hashing and Equals both go by Id alone, so in sets and dictionaries two instances with
        /// the same Id count as one entry.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return ((MonitoredPeer)obj).Id.Equals(Id);
        }

        public Peer ToPeer(IPeerFeature pf)
        {
            // The new Peer gets the supplied feature, not Parent, so the peer can be rebuilt under
            // a different feature.
            return new Peer(pf, Id, Contact, ImAddress, EmailAddress, IsStatic, ExtraFields);
        }

        public void RaiseProfileChanged()
        {
            // Runs the handlers synchronously on the calling thread with empty args; if nothing is
            // subscribed, the call does nothing.
            ProfileChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public static class BundleValues
        {
            /// <summary>
            /// Not supported.
            /// </summary>
            public const string HookState = "HookState";
            
            /// <summary>
            /// Bool to indicate if peer is in an active call. Supported by: <see cref="CanonicalPlatform.XSI"/>
            /// </summary>
            public const string DirectionState = "DirectionState";

            /// <summary>
            /// Joined call centers. Supported by: <see cref="CanonicalPlatform.XSI"/>
            /// </summary>
            public const string JoinedCallCenters = "JoinedCallCenters";
            
            /// <summary>
            /// Not supported.
            /// </summary>
            public const string OtherParty = "OtherParty";
            
            /// <summary>
            /// <see cref="OnlineStatus"/>
            /// </summary>
            public const string IsOnline = "IsOnline";

            /// <summary>
            /// A <see cref="AvailabilityPair"/>
            /// </summary>
            public const string Availability = "Availability";

            /// <summary>
            /// The agent state <see cref="AgentState"/>
            /// </summary>
            public const string AgentState = "AgentState";
        }

        public virtual void Attach()
        {
            // Only clears the flag; the Availability that Detach wrote stays until something else
            // updates it.
            IsDetached = false;
        }

        public virtual void Detach()
        {
            IsDetached = true;
            // An invalid peer keeps its Failed availability, so detaching does not overwrite it
            // with None.
            if (IsInvalid) return;
            Info.UpdateFrom(new Dictionary<string, object> { { "Availability", new AvailabilityPair(Availability.None) } });
        }

        public virtual void MakeInvalid(string message = null)
        {
            IsInvalid = true;
            // Writes Failed with the optional message whether or not the peer is detached; after
            // this, Detach leaves that value in place.
            Info.UpdateFrom(new Dictionary<string, object> { { "Availability", new AvailabilityPair(Availability.Failed, message) } });
        }
    }
}
