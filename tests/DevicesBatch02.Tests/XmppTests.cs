using System;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Graphics;
using Xunit;

namespace DevicesBatch02.Tests
{
    // Device.XmppSimple through stubs/Xmpp (the XMPP client library) against Debian's prosody started by stubs/xmpp.sh:
    // domain xmpp.example, users alice, bob and carol in one shared roster group.
    [Collection("App")]
    public class XmppTests
    {
        private readonly App _app;

        public XmppTests(App app)
        {
            _app = app;
        }

        private IDevice Load(string user, string password, Action<IDevice> beforeLoad = null) =>
            Devices.Load(_app, DeviceType.Xmpp, new DeviceLoadInfo { Id = "xmpp-" + user + "-" + Guid.NewGuid().ToString("N"), Username = user + "@xmpp.example", Password = password },
                beforeLoad);

        private static bool Has(MonitoredPeer peer, Availability availability, string text) =>
            peer.Info.GetAs<AvailabilityPair>("Availability", out var pair) && pair.Availability == availability && pair.AbsenceText == text;

        [Fact]
        public void SignsInListsTheRosterAndSharesAvailabilityAndProfiles()
        {
            var alice = Load("alice", "alice-pw");
            var bob = Load("bob", "bob-pw");
            try
            {
                App.Until(() => alice.IsReady && bob.IsReady);
                var stamp = DateTime.UtcNow.Ticks.ToString();

                // The roster: the other members of the shared group.
                var peers = alice.PeerFeature().FetchPeers().Result;
                Assert.Contains(peers, p => p.Id == "bob@xmpp.example" && p.Contact.DisplayName == "Bob Brown");
                Assert.Contains(peers, p => p.Id == "carol@xmpp.example" && p.Contact.DisplayName == "Carol Clark");

                // My availability, set and read back from the server's echo of my presence.
                alice.PeerFeature().UpdateMyAvailability(new AvailabilityPair(Availability.Busy, "In a meeting " + stamp)).Wait();
                App.Until(() => alice.PeerFeature().FetchMyAvailability().Result.AbsenceText == "In a meeting " + stamp);
                Assert.Equal(Availability.Busy, alice.PeerFeature().FetchMyAvailability().Result.Availability);

                // A monitored peer follows the other user's availability.
                var bobPeer = peers.Single(p => p.Id == "bob@xmpp.example");
                alice.PeerFeature().Monitor(bobPeer).Wait();
                var monitored = alice.PeerFeature().GetMonitoredPeerById(bobPeer.Id);
                bob.PeerFeature().UpdateMyAvailability(new AvailabilityPair(Availability.Away, "At lunch " + stamp)).Wait();
                App.Until(() => Has(monitored, Availability.Away, "At lunch " + stamp));

                // Bob's new photo is in his vCard for Alice to see.
                var photo = ImageSet.FromResources(typeof(Device.XmppSimple.XmppSimpleDevice).Assembly).Images.First().Image;
                bob.PeerFeature().UpdateMyProfile(new PeerProfile { Photo = photo }).Wait();
                Assert.NotNull(bob.PeerFeature().FetchMyProfile().Result.Photo);
                Assert.NotNull(alice.PeerFeature().FetchPeerProfile(bobPeer).Result.Photo);
            }
            finally
            {
                Devices.Unload(_app, bob);
                Devices.Unload(_app, alice);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Exception error = null;
            var dev = Load("carol", "not-her-password", d => d.KeepAlive += (s, e) => error = error ?? e.Error);
            try
            {
                App.Until(() => error != null);
                Assert.Contains("Authentication failed", error.Message);
                Assert.False(dev.IsReady);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
