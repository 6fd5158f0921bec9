using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Fragments;
using Xunit;

namespace Domain.Tests
{
    // The jobs the program sets out to do, driven through its own container, managers and demo device.
    [Collection("App")]
    public class JobTests
    {
        private readonly App _app;

        public JobTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void DemoDeviceCallsOutAndIsCalled()
        {
            var hub = _app.Session.MergedCallHub;
            var seen = new ConcurrentQueue<string>();
            hub.MergedCallsChanged += (s, e) => hub.MergedCalls.ToList().ForEach(c => seen.Enqueue(c.Direction + " " + c.CallState));
            Assert.Contains(_app.Scope.Resolve<IDeviceHubManager>().LoadedDevices, d => d.DeviceType == DeviceType.Demo);

            var outgoing = hub.MakeCall("0800500005", null).Result;
            App.Until(() => _app.Call("0800500005")?.CallState == CallState.Ringing);
            hub.Hangup(_app.Call("0800500005")).Wait();
            _app.Demo.SimulateIncomingCall("01632960123");
            App.Until(() => _app.Call("01632960123")?.CallState == CallState.Ringing);
            hub.Answer(_app.Call("01632960123")).Wait();
            App.Until(() => _app.Call("01632960123")?.CallState == CallState.Connected);
            hub.Hangup(_app.Call("01632960123")).Wait();

            Assert.Equal(CallDirection.Outgoing, outgoing.Direction);
            Assert.Contains("Outgoing Dialing", seen);
            Assert.Contains("Incoming Connected", seen);
            Assert.Empty(hub.MergedCalls);
        }

        // A feature code is dialled, connected and ended at once: the call comes back ended, and none stays in the hub.
        [Fact]
        public void AFeatureCallEndsAtOnce()
        {
            var call = _app.Session.DeviceHub.TelephonyFeature().FeatureCall("*21", null).Result;
            Assert.Equal(CallState.Disconnected, call.CallState);
            Assert.Null(_app.Call("*21"));
        }

        [Fact]
        public void CrmFindsTheCallerAndSearchesByName()
        {
            var crm = _app.Scope.Resolve<ICrmAddinManager>();
            App.Until(() => crm.FindAddinById(App.MockAddinId)?.IsReady == true);
            CrmContactInfoModel caller = null;

            _app.Demo.SimulateIncomingCall("07700900123");
            App.Until(() =>
            {
                if (_app.Call("07700900123") is MergedCallModel c)
                    crm.GetMergedCallContactInfo(c, out caller, out _, out _);
                return caller != null;
            });
            _app.Session.MergedCallHub.Hangup(_app.Call("07700900123")).Wait();
            var found = new ConcurrentBag<CrmAddressBookRecordModel>();
            crm.Search(new SearchParametersModel("smith"), App.MockAddinId, r => r.Records.ToList().ForEach(found.Add)).Wait();

            Assert.Contains(caller.Records, r => r.RecordId == "102" && r.Addin.AddinId == App.MockAddinId);
            Assert.Equal(new[] { "103", "104", "106" }, found.Select(r => r.RecordId).OrderBy(o => o));
        }

        [Fact]
        public void CallHistoryRecordsFinishedCalls()
        {
            var history = _app.Scope.Resolve<ICallHistoryManager>();
            var hub = _app.Session.MergedCallHub;

            _app.Demo.SimulateIncomingCall("01400223122");
            App.Until(() => _app.Call("01400223122") != null);
            hub.Hangup(_app.Call("01400223122")).Wait();
            System.Threading.Thread.Sleep(1000);
            _app.Demo.SimulateIncomingCall("01536200101");
            App.Until(() => _app.Call("01536200101") != null);
            hub.Answer(_app.Call("01536200101")).Wait();
            hub.Hangup(_app.Call("01536200101")).Wait();
            App.Until(() => history.CallHistory.Any(h => h.Tel == "01536200101"));

            var missed = history.CallHistory.Single(h => h.Tel == "01400223122");
            var answered = history.CallHistory.Single(h => h.Tel == "01536200101");
            Assert.Equal(CallDirection.Incoming, missed.Direction);
            Assert.Contains(missed, history.MissedCalls);
            Assert.True(answered.IsAnswered);
            Assert.DoesNotContain(answered, history.MissedCalls);
        }

        [Fact]
        public void PeerListFillsFromTheDemoDevice()
        {
            var peers = _app.Scope.Resolve<IPeerHubManager>();

            App.Until(() => peers.Peers.Count() == 100);

            Assert.All(peers.Peers, p => Assert.Equal("Peer Peerson", p.Contact.DisplayName));
            Assert.Equal(100, peers.Peers.Select(p => p.Id).Distinct().Count());
        }

        [Fact]
        public void CallActivityIsLoggedAtCallEndWhereTheAddinAsks()
        {
            // The tray view hosts the call-activities fragment; the view presenter attaches its presenters as in the program.
            _app.Scope.Resolve<IViewPresenter>().View = new TrayStandIn();
            var hub = _app.Session.MergedCallHub;

            hub.MakeCall("0800500005", null).Wait();
            App.Until(() => _app.Call("0800500005")?.CallState == CallState.Ringing);
            hub.Hangup(_app.Call("0800500005")).Wait();
            App.Until(() => _app.Desktop.Opened.Any(u => u.Contains("called=0800500005")));
            System.Threading.Thread.Sleep(1500);

            // mock2 found the same record, but its setting does not ask for activities.
            var url = Assert.Single(_app.Desktop.Opened, u => u.Contains("called=0800500005"));
            Assert.Equal("http://httpbin.org/get?dir=Outgoing&caller=2222&called=0800500005", url);
        }

        // The CRM cache on disk stores a synced page whole or not at all: a record without an id fails the page, and the
        // record before it in that page is not kept.
        [Fact]
        public void ACachePageThatFailsLeavesTheCacheAsItWas()
        {
            KeyValuePair<CursorOperationType, CacheItem> Added(string id) => new KeyValuePair<CursorOperationType, CacheItem>(CursorOperationType.Added,
                new CacheItem(new AddressBookRecord(null, id, new AddressBookField(AddressBookFieldDescriptor.ContactName, "Nina Marsh"))));
            // The cache file lies under the access code's folder, as after a sign-in with one.
            UcEnvironment.ProductCodeOverride = "DEMO";
            try
            {
                using (var cache = new IXRIRIX.Common.CrmAddin.Persistence.SqliteCrmCachePersistence(_app.Home))
                {
                    cache.Initialize("alice").Wait();
                    Assert.Equal(1, cache.UpdateItems("sqlite1", new[] { Added("201") }).Result);

                    Assert.ThrowsAny<Exception>(() => cache.UpdateItems("sqlite1", new[] { Added("202"), Added(null) }).Wait());

                    Assert.Equal(1, cache.GetRecordsCount("sqlite1").Result);
                }
            }
            finally
            {
                UcEnvironment.ProductCodeOverride = null;
            }
        }

        private class TrayStandIn : IView, ICallActivitiesFragment
        {
            public StateObject State { get; set; }
            public IEnumerable<IFragment> Fragments => new IFragment[0];
            public event EventHandler StateChanged;
            public event EventHandler<FragmentEventArgs> FragmentAdded;
            public event EventHandler<FragmentEventArgs> FragmentRemoved;
            public event EventHandler Gone;
            public void SaveVisualState(Dictionary<string, string> dict) { }
            public void LoadVisualState(Dictionary<string, string> dict) { }
            public void Attached() { }
            public void Detached() { }
        }
    }
}
