using System;
using System.Linq;
using System.ServiceModel;
using Domain.Tests;
using IXRIRIX.Common.Core;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.Xsi's SellelioProvider as the login reaches it: the session's ProviderHub asks the credentials provider that branding's
    // ProviderCredentialsString names; it swaps the user's Sellelio login for the subscriber's XSI account at the SOAP
    // service's stand-in (stubs/StubServers/Crm/Sellelio.cs), and the XSI profile provider signs in with it.
    [Collection("App")]
    public class SellelioProviderTests
    {
        private readonly App _app;

        public SellelioProviderTests(App app)
        {
            _app = app;
        }

        private LoginCredentials Provide(string password)
        {
            Devices.Brand("ProviderCredentialsString", "SellelioProvider");
            try
            {
                return _app.Session.ProviderHub.ProvideCredentials(new LoginCredentials
                    { Server = "http://xsi.broadworks.example/com.broadsoft.xsi-actions", Username = "dave.dunn", Password = password }, "demo", false).Result;
            }
            finally
            {
                Devices.Brand("ProviderCredentialsString", "");
            }
        }

        [Fact]
        public void GivesTheSubscribersXsiAccount()
        {
            var creds = Provide("sellelio-pw");
            Assert.Equal(new[] { "dave@xsi.example", "dave-pw" }, new[] { creds.Username, creds.Password });
            Devices.Brand("XsiUserAgentString", "TalraDex");
            Devices.Brand("ProviderProfileStringArray", "HttpXsiProvider");
            try
            {
                Assert.Equal("Dave Dunn", _app.Session.ProviderHub.GetUserProfileMerged(creds).Result.Name);
            }
            finally
            {
                Devices.Brand("ProviderProfileStringArray", IXRIRIX.Domain.Sample.SampleProvider.ProviderId);
            }
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            var refused = Assert.Throws<AggregateException>(() => Provide("not-sellelio-pw"));
            Assert.Equal("The user name or password is incorrect.", Assert.IsType<FaultException>(refused.Flatten().InnerExceptions.Single()).Message);
        }
    }
}
