using System.Linq;
using Device.Demo;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.X.Fragments;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows.Views;
using Xunit;
using static Ui.Tests.UiApp;

namespace Ui.Tests
{
    // The screens behind the login, each opened where the program opens it and driven through its page's own events
    // (after StartTests, which come first in the assembly and need the start screens still open).
    [Collection("Ui")]
    public class ViewTests
    {
        private readonly UiApp _app;

        public ViewTests(UiApp app)
        {
            _app = app;
            _app.SignedIn();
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

        // The tray's Presence entry opens the presence list; text typed in its search reaches the list, and Close closes it.
        [Fact]
        public void PresenceOpensFromTheTray()
        {
            Js(Tray(), "document.querySelector('[data-menu=presence]').click()");
            var view = _app.Loaded<WindowsPresenceView>();
            Js(view, "var s = $('pl_search'); s.value = 'Ada'; s.oninput()");
            App.Until(() => view.Fragments.OfType<AdvancedPresenceListFragment>().Single().SearchText == "Ada");
            Js(view, "$('close').click()");
            App.Until(() => Closed(view));
        }

        // A peer's name in the presence list opens the peer's card; its Phone action dials the peer.
        [Fact]
        public void PeerInfoOpensFromThePresenceListAndDials()
        {
            Js(Tray(), "document.querySelector('[data-menu=presence]').click()");
            var presence = _app.Loaded<WindowsPresenceView>();
            App.Until(() => Js(presence, "!!document.querySelector('#pl_list .item .main')") == "true");
            Js(presence, "document.querySelector('#pl_list .item .main').click()");

            var view = _app.Loaded<PeerInfoView>();
            App.Until(() => Js(view, "$('fields').textContent").Contains("Phone"));
            Js(view, "[].filter.call($('fields').children, function (r) { return r.querySelector('.cat').textContent == 'Phone'; })[0].querySelector('button').click()");
            // The demo peers' numbers are random; the dialled form may differ from the card's, so any outgoing call counts.
            MergedCallModel call = null;
            App.Until(() => (call = _app.Session.MergedCallHub.MergedCalls.FirstOrDefault(c => c.Direction == CallDirection.Outgoing)) != null);
            _app.Session.MergedCallHub.Hangup(call).Wait();
            Js(view, "$('close').querySelector('button').click()");
            App.Until(() => Closed(view));
            Js(presence, "$('close').click()");
        }

        // A call from a number that two of mock1's records carry ends: the tray brings the dedup view, which lists both;
        // picking one logs the call activity that mock1 asks for on that record.
        [Fact]
        public void DedupPicksTheRecordForTheCallActivity()
        {
            Tray();
            var hub = _app.Session.MergedCallHub;
            Demo.SimulateIncomingCall("0800223344");
            App.Until(() => Call("0800223344") != null);
            hub.Answer(Call("0800223344")).Wait();
            hub.Hangup(Call("0800223344")).Wait();

            var view = _app.Loaded<DedupView>();
            App.Until(() => Js(view, "$('ab_list').children.length") == "2");
            Assert.DoesNotContain(_app.Desktop.Opened, u => u.Contains("caller=0800223344"));
            Js(view, "$('ab_list').children[0].click()");
            App.Until(() => Closed(view));
            App.Until(() => _app.Desktop.Opened.Any(u => u.Contains("caller=0800223344")));
        }
    }
}
