using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Device.Demo;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.X.Fragments;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows.Views;
using Newtonsoft.Json.Linq;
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

        // The tray's Configuration entry opens the settings, once the menu lists the Mock integrations.
        private ConfigView Configuration()
        {
            Js(Tray(), "document.querySelector('[data-menu=configuration]').click()");
            var cfg = _app.Loaded<ConfigView>();
            App.Until(() => Js(cfg, "!!$('mi_mock1') && !!$('mi_mock2')") == "true");
            return cfg;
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
            var cfg = Configuration();
            Assert.Contains("Add integration", Text(cfg));

            Js(cfg, "$('mi_mock2').click()");
            App.Until(() => Js(cfg, "$('content').textContent").Contains("Caching"));
            Js(cfg, "var n = $('content').querySelector('input[type=text]'); n.value = 'Mock two'; n.onchange(); $('save').click()");
            App.Until(() => Closed(cfg));
            Assert.Equal("Mock two", _app.Session.GetConfigurationBlob().CrmAddins["mock2"].Name);
        }

        // Each page of the branding's configuration menu opens and loads; saving stores the settings and closes the screen.
        // A SIP line (stand-in) brings the audio pages, which the menu lists for a SIP device only; the test's branding turns
        // assisted dialing and updates on, as the program's does, and its initial configuration holds the call-sounds
        // add-in, whose page the menu reaches.
        [Fact]
        public void ConfigurationPagesOpenAndSave()
        {
            var sip = new SipPhone.SipPhone();
            _app.Session.DeviceHub.LoadDevice(sip, new DeviceLoadInfo { Id = "sip1", DeviceType = DeviceType.Sip }).Wait();
            var initial = JObject.Parse((string)App.BrandingValues["InitialConfigString"]);
            initial["Addins"] = new JObject { ["CallSoundsAddin"] = new JObject { ["Enabled"] = true, ["Configuration"] = "{\"OnRingingSound\":\"ring.wav\"}" } };
            Branding.Load(new BrandingHub(new IBranding[] { new DictionaryBranding(new Dictionary<string, object>
            {
                { "GeneralAssistedDialingEnabledBoolean", "true" },
                { "GeneralUpdateEnabledBoolean", "true" },
                { "InitialConfigString", initial.ToString() },
            }), _app.SignedInBranding }));
            try
            {
                var cfg = Configuration();
                Js(cfg, "$('mi_#Language').click()");
                App.Until(() => Js(cfg, "$('content').textContent").Contains("Language"));
                var ids = Js(cfg, "[].map.call(document.querySelectorAll('#menu .mi'), function (m) { return m.id; }).join(',')").Split(',');
                Assert.True(ids.Length == 25, string.Join(",", ids));
                // The page shown (Language) is clicked last: a click on the selected item changes nothing.
                foreach (var id in ids.Where(i => i != "mi_#Language").Concat(new[] { "mi_#Language" }))
                {
                    Js(cfg, "$('content').innerHTML = ''; $('" + id + "').click()");
                    App.Until(() => Js(cfg, "$('content').children.length") != "0");
                }
                Assert.True(_app.Desktop.Errors.IsEmpty, string.Join("\n", _app.Desktop.Errors));
                Js(cfg, "$('save').click()");
                App.Until(() => Closed(cfg));
                // The pages save back what they loaded: call popups stay on, and so do the add-in's settings and the codecs.
                var saved = _app.Session.GetConfigurationBlob();
                Assert.Equal("True", saved.Items["ConfigurationItems.ShowPreviewForCallNotifications"]);
                Assert.Contains("ring.wav", saved.Addins["CallSoundsAddin"].Configuration);
                Assert.NotEmpty(Preferences.Default.GetStringArray("Audio.Codecs"));
            }
            finally
            {
                Branding.Load(_app.SignedInBranding);
                sip.Unload().Wait();
                _app.Session.DeviceHub.RemoveDevice(sip);
            }
        }

        // "Prefer the edit action", ticked on the Actions page and saved, is in the configuration (then taken out again:
        // it hides the records' plain Show actions).
        [Fact]
        public void ConfigurationActionsSavesPreferEditAction()
        {
            var cfg = Configuration();
            Js(cfg, "$('mi_#Actions').click()");
            App.Until(() => Js(cfg, "$('content').textContent").Contains("Prefer the edit action"));
            Js(cfg, "var c = $('content').querySelector('input[type=checkbox]'); c.checked = true; c.onchange(); $('save').click()");
            App.Until(() => Closed(cfg));
            var saved = _app.Session.GetConfigurationBlob();
            Assert.Equal("True", saved.Items["ConfigurationItems.PreferEditAction"]);
            saved.Items.Remove("ConfigurationItems.PreferEditAction");
            _app.Session.UpdateConfiguration(saved).Wait();
        }

        // The language page lists each language once; the language saved picks its phrases from Languages.db (the test
        // gives the row: "License details" is "Licence details" in English).
        [Fact]
        public void ConfigurationLanguageChangesThePhrases()
        {
            var db = new SQLite.SQLiteConnection(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages.db"));
            db.Execute("insert into Dictionary (en, uk, us) values (?, ?, ?)", "License details", "Licence details", "License details");
            var language = Preferences.Default.GetString("Misc.Language");
            try
            {
                var cfg = Configuration();
                Js(cfg, "$('mi_#Language').click()");
                App.Until(() => Js(cfg, "!!$('content').querySelector('select')") == "true");
                Assert.Equal("Auto detect,English,English (UK),English (US)", Js(cfg, "[].map.call($('content').querySelector('select').options, function (o) { return o.text; }).join()"));
                Js(cfg, "var s = $('content').querySelector('select'); s.value = 'AmericanEnglish'; s.onchange(); $('save').click()");
                App.Until(() => Closed(cfg));
                cfg = Configuration();
                Js(cfg, "var s = $('content').querySelector('select'); s.value = 'English'; s.onchange(); $('save').click()");
                App.Until(() => Closed(cfg));

                cfg = Configuration();
                Js(cfg, "$('mi_#LicensingInfo').click()");
                App.Until(() => Js(cfg, "$('content').textContent").Contains("Licence details"));
                Js(cfg, "$('cancel').click()");
                App.Until(() => Closed(cfg));
            }
            finally
            {
                db.Execute("delete from Dictionary where en = ?", "License details");
                db.Dispose();
                UiContext.Execute(() => Preferences.Default.SetString("Misc.Language", language));
            }
        }

        // An integration's Help opens the branding's CRM help page for the add-in's type, in the user's language.
        [Fact]
        public void ConfigurationHelpOpensTheIntegrationsPage()
        {
            var cfg = Configuration();
            Js(cfg, "$('mi_mock1').click()");
            App.Until(() => Js(cfg, "$('help').hidden") == "false");
            Js(cfg, "$('help').click()");
            App.Until(() => _app.Desktop.Opened.Any(u => u.StartsWith("https://help.ixririx.com/crm/CrmAddin.Mock.MockCrmAddin1?key=") && u.EndsWith("&lang=en")));
            Js(cfg, "$('cancel').click()");
            App.Until(() => Closed(cfg));
        }

        // An integration's Test... button opens the test search: a record's number finds it, and its Show button opens it;
        // a number that no record carries reports no results; an empty search lists the add-in's first records.
        [Fact]
        public void ConfigurationTestSearchFindsARecordByNumber()
        {
            var cfg = Configuration();
            Js(cfg, "$('mi_mock1').click()");
            App.Until(() => Js(cfg, "$('content').textContent").Contains("Test..."));
            Js(cfg, "[].filter.call($('content').querySelectorAll('button'), function (b) { return b.textContent == 'Test...'; })[0].click()");

            var search = _app.Loaded<TestSearchWindow>();
            Js(search, "$('query').value = '07700900123'; $('search').click()");
            App.Until(() => Js(search, "$('records').textContent").Contains("Sam Turner"));
            Js(search, "document.querySelector('#records tbody button').click()");
            App.Until(() => _app.Desktop.Opened.Contains("http://httpbin.org/anything/102"));
            Js(search, "$('query').value = '02079460999'; $('search').click()");
            App.Until(() => Js(search, "$('records').textContent").Contains("No results"));
            Js(search, "$('query').value = ''; $('search').click()");
            App.Until(() => Js(search, "$('records').textContent").Contains("Peter Hollins"));
            UiContext.Execute(search.Close);
            Js(cfg, "$('cancel').click()");
            App.Until(() => Closed(cfg));
        }

        // A call taken on the demo device shows in the call history (tray entry); its call button dials the number back.
        // A call dialled out is listed under the number called.
        [Fact]
        public void CallHistoryShowsTheCallAndDialsItBack()
        {
            var hub = _app.Session.MergedCallHub;
            Demo.SimulateIncomingCall("01632960777");
            App.Until(() => Call("01632960777") != null);
            hub.Answer(Call("01632960777")).Wait();
            hub.Hangup(Call("01632960777")).Wait();
            App.Until(() => Call("01632960777") == null);
            System.Threading.Thread.Sleep(1000); // the demo device's call ids are the time to the second
            hub.MakeCall("01632960778", null).Wait();
            App.Until(() => Call("01632960778")?.CallState == CallState.Ringing);
            hub.Hangup(Call("01632960778")).Wait();
            App.Until(() => Call("01632960778") == null);

            Js(Tray(), "document.querySelector('[data-menu=call_history]').click()");
            var view = _app.Loaded<CallHistoryView>();
            App.Until(() => Js(view, "$('ch_list').textContent").Contains("01632960777"));
            Assert.Contains("01632960778", Js(view, "$('ch_list').textContent"));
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

        // The address book's Add contact form with the type of this name chosen.
        private AddContactView AddContact(string type)
        {
            Js(Tray(), "document.querySelector('[data-menu=address_book]').click()");
            Js(_app.Loaded<AddressBookView>(), "$('ab_add').click()");
            var view = _app.Loaded<AddContactView>();
            var index = $"[].map.call($('type').options, function (o) {{ return o.text; }}).indexOf('{type}')";
            App.Until(() => Js(view, index) != "-1");
            Js(view, $"var t = $('type'); t.selectedIndex = {index}; t.onchange()");
            return view;
        }

        // A type whose empty record offers ShowRecord (the Mock's Case) brings the form's "Save and show" button, not "Save and edit".
        [Fact]
        public void AddContactOffersSaveAndShow()
        {
            var view = AddContact("Mock addin #1 residential: Case");
            App.Until(() => Js(view, "$('save_and_show').hidden") == "false");
            Assert.Equal("true", Js(view, "$('save_and_edit').hidden"));
            Js(view, "$('cancel').click()");
        }

        // An Autotask integration (its stand-in saves) added to the configuration, which is returned for taking it out again.
        private ConfigurationBlob AddAutotask()
        {
            _app.Scope.Resolve<IKeyValueStorageFactory>().GetCrmAddinStorage("autotask").SetString("config.json",
                "{\"Username\":\"api7@acme.example\",\"Secret\":\"at-secret-1\",\"ImpersonateAs\":\"tom@acme.example\"}").Wait();
            var cfg = _app.Session.GetConfigurationBlob();
            cfg.CrmAddins["autotask"] = new ConfigurationBlob.CrmAddinBlob("CrmAddin.Autotask.AutotaskAddin");
            _app.Session.UpdateConfiguration(cfg).Wait();
            return cfg;
        }

        // With an Autotask integration added (its stand-in saves), "Save and edit" on a contact saves it in Autotask and
        // opens the new contact for editing.
        [Fact]
        public void AddContactSaveAndEditOpensTheNewRecord()
        {
            var cfg = AddAutotask();
            try
            {
                var view = AddContact("Autotask: Contact");
                App.Until(() => Js(view, "$('save_and_edit').hidden") == "false");
                var last = "Byron" + Guid.NewGuid().ToString("N").Substring(0, 6);
                Js(view, $"$('name').value = 'Ada {last}'; $('company').value = 'Northwind Traders'; $('save_and_edit').click()");
                App.Until(() => Closed(view));

                var autotask = (ISearchFeature)_app.Scope.Resolve<ICrmAddinManager>().FindInstanceById("autotask");
                var saved = Assert.Single(autotask.Search(new SearchParameters { Names = new[] { last }, Count = 5 }).Result);
                Assert.Equal("Ada " + last, saved.ContactName);
                App.Until(() => _app.Desktop.Opened.Contains("https://ww16.autotask.net/Autotask/AutotaskExtend/AutotaskCommand.aspx?Code=EditContact&ContactID="
                    + saved.Id.Split(':')[1]));
            }
            finally
            {
                cfg.CrmAddins.Remove("autotask");
                _app.Session.UpdateConfiguration(cfg).Wait();
            }
        }

        // A contact saved with the Add contact form's Save is announced once on the event bus, so the screens that follow
        // saved records (address book, call history, contact cards) refresh once.
        [Fact]
        public void AddContactAnnouncesTheSavedContactOnce()
        {
            var cfg = AddAutotask();
            var saved = 0;
            EventHandler<EventPostedEventArgs> count = (s, e) => { if (e.Message is CrmRecordSavedEventBusMessage) System.Threading.Interlocked.Increment(ref saved); };
            var bus = _app.Scope.Resolve<IEventBusService>();
            bus.EventPosted += count;
            try
            {
                var view = AddContact("Autotask: Contact");
                Js(view, $"$('name').value = 'Ada Saved{Guid.NewGuid():N}'; $('company').value = 'Northwind Traders'; $('save').click()");
                App.Until(() => Closed(view));
                System.Threading.Thread.Sleep(1000); // the save's messages go out from the worker that saved
                Assert.Equal(1, saved);
            }
            finally
            {
                bus.EventPosted -= count;
                cfg.CrmAddins.Remove("autotask");
                _app.Session.UpdateConfiguration(cfg).Wait();
            }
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
            App.Until(() => Closed(presence));
        }

        // A peer starred in the presence list is monitored on the demo device, whose peers go on hook, busy and do not
        // disturb by turns: the starred row follows, its dot changing colour.
        [Fact]
        public void StarredPeersRowFollowsItsState()
        {
            Js(Tray(), "document.querySelector('[data-menu=presence]').click()");
            var presence = _app.Loaded<WindowsPresenceView>();
            App.Until(() => Js(presence, "!!document.querySelector('#pl_list .item button')") == "true");
            Js(presence, "document.querySelector('#pl_list .item button').click()");
            const string starred = "[].filter.call(document.querySelectorAll('#pl_list .item'), function (r) { return r.querySelector('button').textContent == '\u2605'; })[0]";
            var colours = new System.Collections.Generic.HashSet<string>();
            App.Until(() => colours.Add(Js(presence, "var r = " + starred + "; r ? r.querySelector('.dot').style.background : ''"))
                && colours.Count(c => c != "") == 2, 60000);
            Js(presence, starred + ".querySelector('button').click()");
            App.Until(() => Js(presence, "!!" + starred) == "false");
            Js(presence, "$('close').click()");
            App.Until(() => Closed(presence));
        }

        // A ringing call from a Mock record's number opens the popup with that record; its CRM action shows the record, its
        // buttons answer and end the call, and it closes when the call ends.
        [Fact]
        public void IncomingCallPopupShowsTheCallersRecord()
        {
            Tray();
            Demo.SimulateIncomingCall("07700900123");
            var popup = _app.Loaded<WindowsNotificationView>();
            App.Until(() => Js(popup, "$('cards').textContent").Contains("Sam Turner"));
            App.Until(() => Js(popup, "!!document.querySelector('.contact button[title=\"Show Contact\"]')") == "true");
            Js(popup, "document.querySelector('.contact button[title=\"Show Contact\"]').click()");
            App.Until(() => _app.Desktop.Opened.Contains("http://httpbin.org/anything/102"));
            Js(popup, "document.querySelector('.actions button[title=Answer]').click()");
            App.Until(() => Call("07700900123")?.CallState == CallState.Connected);
            App.Until(() => Js(popup, "!!document.querySelector('.actions button[title=Hangup]')") == "true");
            Js(popup, "document.querySelector('.actions button[title=Hangup]').click()");
            App.Until(() => Call("07700900123") == null);
            App.Until(() => Closed(popup));
        }

        // A ringing call from a number no record carries shows the number and its area.
        [Fact]
        public void IncomingCallPopupShowsAnUnknownNumbersArea()
        {
            Tray();
            Demo.SimulateIncomingCall("02079460321");
            var popup = _app.Loaded<WindowsNotificationView>();
            App.Until(() => Js(popup, "$('cards').textContent").Contains("London"));
            Assert.Contains("7946", Js(popup, "document.querySelector('#cards .sub').textContent"));
            _app.Session.MergedCallHub.Hangup(Call("02079460321")).Wait();
            App.Until(() => Closed(popup));
        }

        // A call that the device reports as begun 65 s ago shows its minutes in the popup, not only its seconds (answered
        // before it ends, so that no missed call stays in the popup).
        [Fact]
        public void IncomingCallPopupShowsTheWholeDuration()
        {
            Tray();
            var call = Demo.SimulateIncomingCall("02079460654");
            ((IXRIRIX.Common.Device.Features.ITelephonyFeature)Demo.GetFeature(FeatureType.Telephony)).CallHub
                .UpdateCall(new CallUpdateInfo(call.HostId, CallState.Ringing) { StartTimeUtc = DateTime.UtcNow.AddSeconds(-65) });
            var popup = _app.Loaded<WindowsNotificationView>();
            App.Until(() => Js(popup, "$('cards').textContent").Contains("1m "));
            _app.Session.MergedCallHub.Answer(Call("02079460654")).Wait();
            _app.Session.MergedCallHub.Hangup(Call("02079460654")).Wait();
            App.Until(() => Closed(popup));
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
