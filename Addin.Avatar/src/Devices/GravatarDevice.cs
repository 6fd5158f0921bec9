/*
 * Exposes Gravatar as a host device whose only feature is peer-profile lookup. The device holds no
 * connection: loading and unloading do nothing, and keep-alive just marks it ready. The nested
 * peer feature reads the address from the device's load info or from a peer. It asks the device's
 * GravatarClient for the avatar, turning a found image into a PeerProfile photo and a miss into
 * null.
 */
using System;
using System.Threading.Tasks;
using Addin.Avatar.Devices.Gravatar;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Utils;

namespace Addin.Avatar.Devices
{
    [DeviceDescription("Gravatar service", DeviceType = DeviceType.Gravatar)]
    internal class GravatarDevice : DeviceBase, IDisposable
    {
        private GravatarClient GravatarClient { get; } = new GravatarClient();
        private readonly GravatarPeerFeature _peerFeature;

        public GravatarDevice()
            : base(DeviceType.Gravatar)
        {
            _peerFeature = new GravatarPeerFeature(this);
        }

        public override IFeature GetFeature(FeatureType type)
        {
            // Only FeatureType.Peer is served; any other type returns null.
            switch (type)
            {
                case FeatureType.Peer:
                    return _peerFeature;

                default:
                    return null;
            }
        }

        protected override Task KeepAliveProc(KeepAliveState arg)
        {
            // Marks the device ready and then throws TerminateKeepAliveException, since there is
            // no connection for keep-alive to maintain.
            IsReady = true;
            throw new TerminateKeepAliveException("No keep alive", null);
        }

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            return Task.FromResult<object>(null);
        }

        protected override Task InnerUnload(bool reset)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _peerFeature?.Dispose();
            GravatarClient?.Dispose();
        }

        private class GravatarPeerFeature : PeerFeature<GravatarDevice>
        {
            public GravatarPeerFeature(GravatarDevice parent)
                : base(parent)
            {
            }

            public override Task<PeerProfile> FetchMyProfile()
            {
                // The address comes from the DeviceLoadInfo given at load, which may be null when
                // the owner had none. A value that is not an e-mail address throws rather than
                // being hashed and requested.
                if (!Device.LoadInfo.Email.IsEmailString())
                    throw new InvalidOperationException("Email's missing");

                return FetchProfile(Device.LoadInfo.Email);
            }

            public override Task<PeerProfile> FetchPeerProfile(Peer peer)
            {
                // Peers without an address resolve to null without any HTTP request.
                return !peer.EmailAddress.IsNullOrEmpty()
                    ? FetchProfile(peer.EmailAddress)
                    : Task.FromResult<PeerProfile>(null);
            }

            private async Task<PeerProfile> FetchProfile(string email)
            {
                var image = await Device.GravatarClient.FetchAvatar(email, d: "404");
                // Records whether the avatar was found, as "True" or "False" under the Found key,
                // for each lookup.
                Analyst.Current.TrackEvent("Presence.Gravatar.Requested",
                    DictionaryUtils.CreateStringDictionaryAndAdd("Found", (image != null).ToString()));
                return image != null ? new PeerProfile() { Photo = image } : null;
            }

            /// <summary>
            /// Only reading the owner's profile is advertised; monitoring and listing peers below
            /// throw NotSupportedException.
            /// </summary>
            public override PeerFeatureCap[] Caps =>
                new[] { PeerFeatureCap.ReadMyProfile };

            protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
            {
                throw new NotSupportedException();
            }

            protected override Task InnerUnmonitorPeer(Peer peer)
            {
                throw new NotSupportedException();
            }

            public override Task<Peer[]> FetchPeers()
            {
                throw new NotSupportedException();
            }

            public override Task<Peer> FetchPeerById(string id)
            {
                throw new NotSupportedException();
            }
        }
    }
}
