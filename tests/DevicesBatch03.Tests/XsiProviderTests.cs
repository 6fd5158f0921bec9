using System;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Preferences;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.Xsi's XSI profile providers as the program reaches them: the session's ProviderHub asks the providers that branding's
    // ProviderProfileStringArray names, against stubs/StubServers/Crm/Xsi.cs (HttpXsiProvider) and Crm/XsiCti.cs (CtiXsiProvider).
    // User dave is theirs alone.
    [Collection("App")]
    public class XsiProviderTests
    {
        private const string Server = "http://xsi.broadworks.example/com.broadsoft.xsi-actions";
        private readonly App _app;

        public XsiProviderTests(App app)
        {
            _app = app;
            Devices.Brand("XsiUserAgentString", "TalraDex");
        }

        private static LoginCredentials Dave(string password) => new LoginCredentials { Server = Server, Username = "dave@xsi.example", Password = password };

        // The hub asks these providers; then the test App's own provider again.
        private static T With<T>(string providers, Func<T> ask)
        {
            Devices.Brand("ProviderProfileStringArray", providers);
            try
            {
                return ask();
            }
            finally
            {
                Devices.Brand("ProviderProfileStringArray", IXRIRIX.Domain.Sample.SampleProvider.ProviderId);
            }
        }

        [Fact]
        public void GetsTheDeviceProfilesOverHttpAndCtiWhoseDevicesSignIn()
        {
            var profiles = With("HttpXsiProvider,CtiXsiProvider", () => _app.Session.ProviderHub.GetDeviceProfilesMerged(Dave("dave-pw")).Result);
            Assert.Equal(new[] { DeviceType.XsiCti, DeviceType.XsiHttp }, profiles.Select(p => p.DeviceType).OrderBy(t => t.ToString()).ToArray());
            foreach (var p in profiles)
            {
                Assert.Equal(new[] { "xsi:", "3104_desk@xsi.example" }, p.DialingEndpoints.Select(e => e.Id));
                Assert.Equal("Dave's desk phone", p.DialingEndpoints[1].Name);
                // Its device, loaded as DeviceHubManager loads a profile's device.
                var device = Devices.Load(_app, p.DeviceType, new DeviceLoadInfo
                {
                    Id = p.Id, Host = p.Server, Path = p.Path, Username = p.Username, Password = p.Password, DialingEndpoints = p.DialingEndpoints
                });
                try
                {
                    App.Until(() => device.IsReady);
                    Assert.Equal("Dave Dunn", device.OwnerContactInt.DisplayName);
                }
                finally
                {
                    Devices.Unload(_app, device);
                }
            }
        }

        [Fact]
        public void ChangesThePasswordButNotWithAWrongOldOne()
        {
            var hub = _app.Session.ProviderHub;
            With("CtiXsiProvider", () =>
            {
                var wrong = Assert.Throws<AggregateException>(() => hub.ChangePassword(Dave("dave-pw"), "not-dave-pw", "dave-new").Wait());
                Assert.StartsWith("The old password is wrong.", Assert.IsType<UserFriendlyException>(wrong.Flatten().InnerExceptions.Single()).Message);

                hub.ChangePassword(Dave("dave-pw"), "dave-pw", "dave-new").Wait();
                try
                {
                    // The next sign-in takes the new password; the server refuses the old one now.
                    Assert.Equal("dave-new", Preferences.Default.GetEncryptedOrLegacyStringOrDie(PreferencesKey.LoginNewPassword, false));
                    Assert.Equal("Dave Dunn", hub.GetUserProfileMerged(Dave("dave-new")).Result.Name);
                    var refused = Assert.Throws<AggregateException>(() => hub.GetUserProfileMerged(Dave("dave-pw")).Wait());
                    Assert.Equal(AuthoritiveFailureException.FailureType.Unauthorized, Assert.IsType<AuthoritiveFailureException>(refused.InnerException).Failure);
                }
                finally
                {
                    hub.ChangePassword(Dave("dave-new"), "dave-new", "dave-pw").Wait();
                    Preferences.Default.SetEncryptedString(PreferencesKey.LoginNewPassword, string.Empty);
                }
                return true;
            });
        }
    }
}
