using System.Linq;
using Addin.Events.X;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Events;
using IXRIRIX.Domain.Managers;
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

        // Rules on how a call ended fire once it has: an answered call is Completed, an unanswered one Missed.
        [Fact]
        public void RulesOnEndedCallsFire()
        {
            var addin = Addins.Get<XEventsAddin>(_app, "EventsAddin");
            Addins.Enable(_app, addin, new Configuration
            {
                Items =
                {
                    new Configuration.Item(new CallTrigger { CallState = CallStateMatch.Completed, CallDirection = CallDirectionMatch.All, CallScope = CallScopeMatch.All },
                        new OpenWebPageActionInfo { Url = "http://crm.example/completed?tel={Call.RemoteTel}" }),
                    new Configuration.Item(new CallTrigger { CallState = CallStateMatch.Missed, CallDirection = CallDirectionMatch.All, CallScope = CallScopeMatch.All },
                        new OpenWebPageActionInfo { Url = "http://crm.example/missed?tel={Call.RemoteTel}" })
                }
            }.Save());
            while (_app.Desktop.Opened.TryDequeue(out _)) { }

            _app.Demo.SimulateIncomingCall("01632960501");
            App.Until(() => _app.Call("01632960501")?.CallState == CallState.Ringing);
            _app.Session.MergedCallHub.Answer(_app.Call("01632960501")).Wait();
            _app.Session.MergedCallHub.Hangup(_app.Call("01632960501")).Wait();
            App.Until(() => _app.Call("01632960501") == null);
            _app.Demo.SimulateIncomingCall("01632960502");
            App.Until(() => _app.Call("01632960502")?.CallState == CallState.Ringing);
            _app.Session.MergedCallHub.Hangup(_app.Call("01632960502")).Wait();

            App.Until(() => _app.Desktop.Opened.Contains("http://crm.example/missed?tel=01632960502"));
            Assert.Equal(new[] { "http://crm.example/completed?tel=01632960501", "http://crm.example/missed?tel=01632960502" }, _app.Desktop.Opened);
        }

        // A rule on a call's CRM lookup fires on the entries found: none for a number no add-in knows (every add-in still
        // answers, with no records), several for a number two contacts share.
        [Fact]
        public void RulesOnEntriesFoundFireForTheLookup()
        {
            var crm = _app.Scope.Resolve<ICrmAddinManager>();
            App.Until(() => crm.FindAddinById(App.MockAddinId)?.IsReady == true);
            var addin = Addins.Get<XEventsAddin>(_app, "EventsAddin");
            Addins.Enable(_app, addin, new Configuration
            {
                Items =
                {
                    new Configuration.Item(new ContactTrigger { CallDirection = CallDirectionMatch.All, EntriesFound = ContactEntriesFoundMatch.None },
                        new OpenWebPageActionInfo { Url = "http://crm.example/none?tel={Call.RemoteTel}" }),
                    new Configuration.Item(new ContactTrigger { CallDirection = CallDirectionMatch.All, EntriesFound = ContactEntriesFoundMatch.Multiple },
                        new OpenWebPageActionInfo { Url = "http://crm.example/multiple?tel={Call.RemoteTel}" })
                }
            }.Save());
            while (_app.Desktop.Opened.TryDequeue(out _)) { }

            foreach (var (tel, url) in new[] { ("01632960777", "http://crm.example/none?tel=01632960777"), ("0800223344", "http://crm.example/multiple?tel=0800223344") })
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Desktop.Opened.Contains(url));
                _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
                App.Until(() => _app.Call(tel) == null);
            }

            Assert.DoesNotContain("http://crm.example/multiple?tel=01632960777", _app.Desktop.Opened);
            Assert.DoesNotContain("http://crm.example/none?tel=0800223344", _app.Desktop.Opened);
        }

        // The rule editor's insert menu puts each entry's own placeholder into the field.
        [Fact]
        public void InsertMenuOffersTheRemoteLocationPlaceholder()
        {
            var menu = (System.Collections.Generic.Dictionary<string, string>)typeof(EditEventWindow)
                .GetField("MenuItems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

            Assert.Equal("{Call.RemoteName}", menu["Call/Remote name"]);
            Assert.Equal("{Call.RemoteLocation}", menu["Call/Remote location"]);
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
