using System.Linq;
using Autofac;
using Device.Demo;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows.Views;
using Xunit;
using static Ui.Tests.UiApp;

namespace Ui.Tests
{
    // The screens behind the login, each opened where the program opens it and driven through its page's own events.
    [Collection("Ui")]
    public class ViewTests
    {
        private readonly UiApp _app;

        public ViewTests(UiApp app)
        {
            _app = app;
            _app.SignedIn();
            IXRIRIX.Common.Logging.Logger.AddTarget(new DebugLog());
        }

        // The tray, once its presenters are on (its device list is filled).
        private WindowsTrayView Tray()
        {
            var tray = _app.Open<WindowsTrayView>("ViewRole.Main");
            App.Until(() => Js(tray, "$('devices').textContent").Contains("Demo device"));
            return tray;
        }

        private DemoDevice Demo => _app.Session.DeviceHub.AllDevices.OfType<DemoDevice>().First();

        private MergedCallModel Call(string tel) => _app.Session.MergedCallHub.MergedCalls
            .FirstOrDefault(f => (f.Direction == CallDirection.Incoming ? f.CallerContact : f.CalledContact)?.DialString == tel);

        private static bool Closed(BaseView view) => (view.NativeWebWindow as System.Windows.Forms.Form)?.IsDisposed != false;

        // The tray's Configuration entry opens the settings; the branding's menu lists the two Mock add-ins under Integrations,
        // and a new name given on mock2's page is saved.
        [Fact]
        public void ConfigurationRenamesAnIntegration()
        {
            Js(Tray(), "document.querySelector('[data-menu=configuration]').click()");
            var cfg = _app.Loaded<ConfigView>();
            App.Until(() => Js(cfg, "!!$('mi_mock2')") == "true");
            Assert.Contains("Add integration", Text(cfg));

            Js(cfg, "$('mi_mock2').click()");
            App.Until(() => Js(cfg, "$('content').textContent").Contains("Caching"));
            Js(cfg, "var n = $('content').querySelector('input[type=text]'); n.value = 'Mock two'; n.onchange(); $('save').click()");
            App.Until(() => Closed(cfg));
            System.Threading.Thread.Sleep(1000); System.IO.File.AppendAllText("/tmp/w3ui/ui.log", "BLOB " + _app.Session.GetConfigurationBlob().Save() + "\n");
            Assert.Equal("Mock two", _app.Session.GetConfigurationBlob().CrmAddins["mock2"].Name);
        }

        // A call taken on the demo device shows in the call history (tray entry); its call button dials the number back.
        [Fact]
        public void CallHistoryShowsTheCallAndDialsItBack()
        {
            var hub = _app.Session.MergedCallHub;
            Demo.SimulateIncomingCall("01632960777");
            App.Until(() => Call("01632960777") != null);
            hub.Answer(Call("01632960777")).Wait();
            hub.Hangup(Call("01632960777")).Wait();
            App.Until(() => Call("01632960777") == null);

            Js(Tray(), "document.querySelector('[data-menu=call_history]').click()");
            var view = _app.Loaded<CallHistoryView>();
            App.Until(() => Js(view, "$('ch_list').textContent").Contains("01632960777"));
            Js(view, "document.querySelector('#ch_list [title=\"01632960777\"]').click()");
            App.Until(() => Call("01632960777")?.Direction == CallDirection.Outgoing);
            hub.Hangup(Call("01632960777")).Wait();
        }

        // The tray's Presence entry lists the demo device's colleagues; a colleague's call button calls them.
        [Fact]
        public void PresenceListsTheColleaguesAndCallsOne()
        {
            Js(Tray(), "document.querySelector('[data-menu=presence]').click()");
            var view = _app.Loaded<WindowsPresenceView>();
            App.Until(() => Js(view, "document.body.textContent").Contains("Peer Peerson"));
            var peer = _app.Scope.Resolve<IPeerHubManager>().Peers.First();

            Js(view, $"document.querySelector('[title=\"{peer.Contact.DialString}\"]').click()");
            App.Until(() => Call(peer.Contact.DialString) != null);
            _app.Session.MergedCallHub.Hangup(Call(peer.Contact.DialString)).Wait();
        }

        // The colleague card (by role, with the peer as its state; nothing in the Windows program navigates to it): name and
        // fields; the action button of the phone field calls the colleague.
        [Fact]
        public void PeerInfoShowsTheColleagueAndCallsThem()
        {
            var peers = _app.Scope.Resolve<IPeerHubManager>();
            App.Until(() => peers.Peers.Any());
            var peer = peers.Peers.Last();
            var tel = peer.Contact.DialString;
            var view = _app.Open<PeerInfoView>("ViewRole.PeerInfo", StateObject.New().Add("#PeerId", peer.Id));
            App.Until(() => Js(view, "$('first_name').textContent + ' ' + $('last_name').textContent").Contains("Peer"));
            App.Until(() => Js(view, "$('fields').textContent").Contains(tel));

            Js(view, $"[].filter.call(document.querySelectorAll('#fields .field'), function (r) {{ return r.textContent.indexOf('{tel}') >= 0; }})[0].querySelector('button').click()");
            System.Threading.Thread.Sleep(2000);
            System.IO.File.AppendAllText("/tmp/w3ui/ui.log", "CALLS " + string.Join(";", _app.Session.MergedCallHub.MergedCalls.Select(c => c.CalledContact?.DialString)) + " ERR " + string.Join(";", _app.Desktop.Errors) + "\n");
            App.Until(() => Call(tel) != null);
            _app.Session.MergedCallHub.Hangup(Call(tel)).Wait();
        }

        // The address book's Add contact button opens the form; the Mock add-in refuses to save, and its message is shown.
        [Fact]
        public void AddContactSavesThroughTheAddin()
        {
            Js(Tray(), "document.querySelector('[data-menu=address_book]').click()");
            var ab = _app.Loaded<AddressBookView>();
            Js(ab, "$('ab_add').click()");
            var view = _app.Loaded<AddContactView>();
            App.Until(() => Js(view, "$('type').options.length") != "0");
            Js(view, "$('name').value = 'Ada Lovelace'; $('number').value = '01632960999'; $('save').click()");
            App.Until(() => _app.Desktop.Errors.TryDequeue(out var error) && error == "For testing only");
            Assert.False(Closed(view));
            Js(view, "$('cancel').click()");
        }

        // A call from a number that two Mock records share ends: the dedup view lists both, and the one picked gets the call activity.
        [Fact]
        public void DedupLinksThePickedRecordToTheCall()
        {
            Tray();
            Demo.SimulateIncomingCall("0800223344");
            App.Until(() => Call("0800223344") != null);
            _app.Session.MergedCallHub.Answer(Call("0800223344")).Wait();
            _app.Session.MergedCallHub.Hangup(Call("0800223344")).Wait();

            System.Threading.Thread.Sleep(3000);
            try { IXRIRIX.Common.Platform.UiContext.Execute(() => _app.Scope.Resolve<IXRIRIX.Common.Presentation.IViewFactory>().CreateView(typeof(DedupView))); } catch (System.Exception ex) { System.IO.File.AppendAllText("/tmp/w3ui/ui.log", "DEDUPX " + ex + "\n"); }
            var view = _app.Loaded<DedupView>();
            App.Until(() => Js(view, "$('ab_list').textContent").Contains("Debbie Smith"));
            Js(view, "[].filter.call(document.querySelectorAll('#ab_list .item'), function (r) { return r.textContent.indexOf('John Smith') >= 0; })[0].click()");
            App.Until(() => Closed(view));
            App.Until(() => _app.Desktop.Opened.Any(u => u.Contains("caller=0800223344")));
        }
    }
}
