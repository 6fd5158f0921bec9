using System;
using CrmAddin.Teamleader;
using Domain.Tests;
using Xunit;

namespace CrmBatch04.Tests
{
    // Teamleader (CrmAddin.Teamleader) signs in through the program's web server, which must serve https for its redirect: with the web
    // server on plain http (as the test program's branding sets it), loading stops with the add-in's own message.
    [Collection("App")]
    public class TeamleaderTests
    {
        private readonly App _app;

        public TeamleaderTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void LoadAsksForTheSecureWebServer()
        {
            var addin = Crm.Create<TeamleaderAddin>(_app, "teamleader1");

            var e = Crm.Failure(() => addin.Load(Crm.Storage(_app, "teamleader1")).Wait());

            Assert.Equal("API must be enabled with secure mode", Assert.IsType<InvalidOperationException>(e).Message);
        }
    }
}
