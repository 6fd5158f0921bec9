using System;
using System.Collections.Generic;
using Autofac;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Domain;
using TalraDex.Shared;
using Xunit;

namespace Domain.Tests
{
    // The rules the jobs rest on, in a second integrator scope from the same root (as a soft restart builds one).
    [Collection("App")]
    public class RuleTests
    {
        private readonly App _app;

        public RuleTests(App app)
        {
            _app = app;
        }

        private static string LoginError(UcSession session, string user)
        {
            var e = Assert.Throws<AggregateException>(() => session.Login(new LoginCredentials { Username = user, Password = "secret" }, false).Wait());
            Assert.False(session.IsLoggedIn);
            return Assert.IsType<UserFriendlyException>(e.InnerException).Message;
        }

        [Fact]
        public void LoginIsRefusedWithoutUserOrValidLicence()
        {
            using (var scope = _app.Root.BeginLifetimeScope(Bootstrapper.LifetimeScope, Bootstrapper.RegisterScoped))
            {
                var session = scope.Resolve<UcSession>();
                Assert.Equal("Username is empty", LoginError(session, ""));

                // The SampleProvider's licences are not among those this branding accepts.
                Branding.Load(new DictionaryBranding(new Dictionary<string, object>(App.BrandingValues) { ["LicenseValidStringArray"] = "Gold" }));
                try
                {
                    Assert.StartsWith("Could not retrieve a valid license", LoginError(session, "bob"));
                }
                finally
                {
                    Branding.Load(new DictionaryBranding(App.BrandingValues));
                }
            }
        }
    }
}
