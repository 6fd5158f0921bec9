using System;
using System.Linq;
using Addin.Avatar;
using Addin.Avatar.X;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Domain.Models;
using Xunit;

namespace AddinsBatch02.Tests
{
    // Peers' pictures from the Gravatar stand-in (stubs/StubServers/Crm/Gravatar.cs, pictures in stubs/data/gravatar.json).
    [Collection("App")]
    public class AvatarTests
    {
        private readonly App _app;

        public AvatarTests(App app)
        {
            _app = app;
        }

        private XAvatarAddin Enable()
        {
            var addin = Addins.Get<XAvatarAddin>(_app, BaseAvatarAddin.AddinId);
            App.BrandingValues["PeersProfileDevicesStringArray"] = "Gravatar";
            IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
            Addins.Enable(_app, addin, new Configuration { Enabled = true }.Save());
            App.Until(() => _app.Session.DeviceHub.AllDevices.Any(d => d.DeviceType == DeviceType.Gravatar && d.IsReady));
            return addin;
        }

        // The profile the program's peer hub gives for a peer known under this e-mail address (null: none).
        private PeerProfile Profile(string email)
        {
            var contact = ContactModel.FromContact(Contact.Create(new ContactInfo("01632960700", email)));
            return _app.Session.PeerHub.FetchPeerProfile(new PeerHubPeerModel(Guid.NewGuid().ToString("N"), contact, emailAddress: email)).Result;
        }

        [Fact]
        public void PeersGetTheirGravatarPictureWhileTheAddinIsOn()
        {
            var addin = Enable();

            var bob = Profile("bob.peer@example.com");
            var alice = Profile("alice.owner@example.com");

            Assert.Equal("image/png", bob.Photo.MimeType);
            Assert.NotEqual(Convert.ToBase64String(bob.Photo.Buffer), Convert.ToBase64String(alice.Photo.Buffer));

            Addins.Disable(_app, addin);
            App.Until(() => _app.Session.DeviceHub.AllDevices.All(d => d.DeviceType != DeviceType.Gravatar));
        }

        // Gravatar hashes the address trimmed and in lower case.
        [Fact]
        public void AnAddressWrittenInCapitalsGetsItsPicture()
        {
            var addin = Enable();
            try
            {
                Assert.Equal("image/png", Profile("Bob.Peer@Example.com").Photo.MimeType);
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        [Fact]
        public void AnAddressWithoutAPictureGetsNone()
        {
            var addin = Enable();
            try
            {
                Assert.Null(Profile("nobody.here@example.com"));
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }
    }
}
