using System.Linq;
using Autofac;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Domain.Managers;
using Xunit;

namespace Domain.Tests
{
    public class JobTests : IClassFixture<App>
    {
        private readonly App _app;

        public JobTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void DemoDeviceLogsInAndCalls()
        {
            var devices = _app.Scope.Resolve<IDeviceHubManager>();
            _app.Session.Login(new LoginCredentials { Username = "alice", Password = "secret" }, false).Wait();
            App.Until(() => devices.IsDeviceReady("Demo-Device"));
        }
    }
}
