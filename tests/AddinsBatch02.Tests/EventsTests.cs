using System.Linq;
using Addin.Events.X;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Events;
using Xunit;

namespace AddinsBatch02.Tests
{
    [Collection("App")]
    public class EventsTests
    {
        private readonly App _app;

        public EventsTests(App app)
        {
            _app = app;
        }

        private static string Rule(string url) => new Configuration
        {
            Items =
            {
                new Configuration.Item(new CallTrigger { CallState = CallStateMatch.Ringing, CallDirection = CallDirectionMatch.All, CallScope = CallScopeMatch.All, RemoteTel = "0800500017" },
                    new OpenWebPageActionInfo { Url = url }),
                new Configuration.Item(new CallTrigger { CallState = CallStateMatch.Ringing, CallDirection = CallDirectionMatch.All, CallScope = CallScopeMatch.All, RemoteTel = "0800500099" },
                    new OpenWebPageActionInfo { Url = "http://crm.example/other" })
            }
        }.Save();

        private void Call(string tel)
        {
            _app.Session.MergedCallHub.MakeCall(tel, null).Wait();
            App.Until(() => _app.Call(tel) != null);
            System.Threading.Thread.Sleep(1500);
            _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
            App.Until(() => _app.Call(tel) == null);
        }

        [Fact]
        public void RuleOpensItsWebPageForTheMatchingCall()
        {
            var addin = Addins.Get<XEventsAddin>(_app, "EventsAddin");
            Addins.Enable(_app, addin, Rule("http://crm.example/call?tel={Call.RemoteTel}"));
            while (_app.Desktop.Opened.TryDequeue(out _)) { }

            Call("0800500017");

            App.Until(() => _app.Desktop.Opened.Contains("http://crm.example/call?tel=0800500017"));
            Assert.DoesNotContain("http://crm.example/other", _app.Desktop.Opened);
        }

        [Fact]
        public void RuleWithAMalformedAddressOpensNothing()
        {
            var addin = Addins.Get<XEventsAddin>(_app, "EventsAddin");
            Addins.Enable(_app, addin, Rule("not an address {Call.RemoteTel}"));
            while (_app.Desktop.Opened.TryDequeue(out _)) { }

            Call("0800500017");

            Assert.Empty(_app.Desktop.Opened);
        }
    }
}
