using Addin.SmartBusy;
using Addin.SmartBusy.X;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Domain.Managers;
using Xunit;

namespace AddinsBatch02.Tests
{
    [Collection("App")]
    public class SmartBusyTests
    {
        private readonly App _app;

        public SmartBusyTests(App app)
        {
            _app = app;
        }

        private void Presence(Availability availability) =>
            _app.Scope.Resolve<IPeerHubManager>().SetMyAvailability(new AvailabilityPair(availability)).Wait();

        private XSmartBusyAddin Enable(Configuration cfg)
        {
            var addin = Addins.Get<XSmartBusyAddin>(_app, "SmartBusyAddin");
            Addins.Enable(_app, addin, cfg.Save());
            return addin;
        }

        [Fact]
        public void DoNotDisturbForwardsCallsUntilTheUserIsBack()
        {
            var phone = Phone.Get(_app);
            Presence(Availability.Available);
            var addin = Enable(new Configuration { WhenBusyOrDnd = true, Destination = "01632960600" });
            try
            {
                Presence(Availability.DoNotDisturb);
                App.Until(() => phone.Forwarding() == "01632960600");

                Presence(Availability.Available);
                App.Until(() => phone.Forwarding() == null);
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        [Fact]
        public void ForwardingWithoutADestinationIsNeverTurnedOn()
        {
            var phone = Phone.Get(_app);
            Presence(Availability.Available);
            var addin = Enable(new Configuration { WhenBusyOrDnd = true, Destination = "" });
            try
            {
                while (phone.Told.TryDequeue(out _)) { }
                Presence(Availability.DoNotDisturb);
                App.Until(() => _app.Scope.Resolve<IPeerHubManager>().Availability.Availability == Availability.DoNotDisturb);
                System.Threading.Thread.Sleep(1500);

                Assert.Empty(phone.Told);
                Assert.Null(phone.Forwarding());
            }
            finally
            {
                Presence(Availability.Available);
                Addins.Disable(_app, addin);
            }
        }
    }
}
